namespace Focus.QC.DataStructs
{
    /// <summary>
    /// The QC forms whose extra fields the loads read, by their extra-field screen ids
    /// (<see cref="QCScreenId"/>).
    /// </summary>
    public enum FormType
    {
        QualityControl = QCScreenId.TestDefinition,
        QualityRequisition = QCScreenId.Requisition,
        QualityControlTotalCheck = QCScreenId.TotalTest
    }
}
