using System;
using System.ServiceModel;
using Focus.Masters.DataStructs;


namespace Focus.CoreMasters.BL
{
    /// <summary>
    /// Questionnaire contract; every operation takes the company id as its last parameter and
    /// reports errors through the ref pair.
    /// </summary>
    [ServiceContract]
    public interface IQuestionnaire
    {
        /// <summary>
        ///     Fetch the master data from the specific table.
        /// </summary>
        /// <param name="sMasterTableName">Name of the table to fetch.</param>
        /// <param name="iErrorNo">Return 0 if success, other value for errors.</param>
        /// <param name="strErrorMsg">Error message on failure.</param>
        /// <returns>Object array of the fetched values, containing value and data of the master.</returns>
        [OperationContract]
        Questions[] getMasterItems(string sMasterTableName, string sValueFieldName, string sDisplayFieldName, ref int iErrorNo, ref string strErrorMsg, int iCompanyID);

        /// <summary>
        /// Get Fields for the user provided ProfileID
        /// </summary>
        /// <param name="iProfileId">ProfileID</param>
        /// <param name="iErrorNo">Return 0 if Success nor return Errornumber</param>
        /// <param name="strErrorMsg">Return ErrorMessage from DataBase</param>
        /// <returns>Field collection</returns>
        [OperationContract]
        FieldStruct[] getFieldDetailsByProfileID(byte iProfileId, ref int iErrorNo, ref string strErrorMsg, int iCompanyID);

        /// <summary>
        /// Profile ids are typed as byte here, so their values are limited to 0 to 255.
        /// </summary>
        [OperationContract]
        Questions[] getQuestions(byte iProfileID, ref int iErrorNo, ref string strErrorMsg, int iCompanyID);

        [OperationContract]
        Questions[] getQuestionnaireSetUpDetails(int iQuestionId, ref int iErrorNo, ref string strErrorMsg, int iCompanyID);

        /// <summary>
        /// Returns the results recorded for one profile, keyed by byte profile id like the
        /// questions themselves.
        /// </summary>
        [OperationContract]
        QuestionnaireResult[] getQuestionnaireResult(byte iProfileID, ref int iErrorNo, ref string strErrorMsg, int iCompanyID);

        /// <summary>
        /// A single call saves the question and its options in objMasterStruct; the iQuestionId
        /// passed in identifies which question is written.
        /// </summary>
        [OperationContract]
        void saveQuestion(int iQuestionId, byte iProfileID, string strQuestionDesc, int iFieldId, int FieldDataTypeId, byte iFieldType, Questions[] objMasterStruct, ref int iErrorNo, ref string strErrorMsg, int iCompanyID);

        /// <summary>
        /// Removals are passed as ids in arrDelResult, separately from the results to save, so both
        /// are sent in the one call.
        /// </summary>
        [OperationContract]
        void saveQuestionnaireResult(byte iProfileId, int[] arrDelResult, QuestionnaireResult[] objResultList, ref int iErrorNo, ref string strErrorMsg, int iCompanyID);

        [OperationContract]
        void deleteQuestion(int iQuestionId, ref int iErrorNo, ref string strErrorMsg, int iCompanyID);
    }

}
