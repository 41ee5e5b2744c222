namespace Focus.QC.DataStructs
{
    /// <summary>
    /// QC alert screens (module <see cref="AlertModule.Quality"/>): a requisition's authorization
    /// alerts go under its QC screen (as QCSettings raises them); the alerts of its tests under
    /// the screens the requisition raises them with (a total check, machine: 6; a sample check,
    /// man: 4).
    /// </summary>
    public enum AlertScreen
    {
        RequisitionApproval = QCScreen.Requisition,
        RequisitionManCheck = QCScreen.SampleCheck,
        RequisitionMachineCheck = QCScreen.TotalCheck
    }
}
