namespace Focus.QC.DataStructs
{
    /// <summary>
    /// Holds <see cref="Form"/>: the QC forms by their extra-field screen ids
    /// (<see cref="QCScreenId"/>), as the requisition load reads them.
    /// </summary>
    public class CSEnum
    {
        public enum Form
        {
            QCTestDefinition = QCScreenId.TestDefinition,
            qc_Requisition = QCScreenId.Requisition
        }
    }
}
