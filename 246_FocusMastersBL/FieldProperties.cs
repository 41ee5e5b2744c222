namespace Focus.Masters.BL
{
    /// <summary>
    /// A numbered (increment behaviour) field of a master as the screen save fills it: the field
    /// and the table that holds it.
    /// </summary>
    public class FieldProperties
    {
        public int FieldId { get; set; }

        public string FieldName { get; set; }

        public string TableName { get; set; }
    }
}
