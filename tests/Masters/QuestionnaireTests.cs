/*
 * Round-trips a question array through the questionnaire's static XML writer and reader using a
 * temp file. The reader must also return null for a missing file or for a document type
 * declaration, and only in the second case does it set the error by ref.
 */
using System.Collections.Generic;
using System.IO;
using Focus.CoreMasters.BL;
using Focus.Masters.DataStructs;
using Xunit;

namespace Focus.Tests.Masters
{
    /// <summary>
    /// The questionnaire's export file: written and read back by the settings export/import.
    /// </summary>
    public class QuestionnaireTests
    {
        [Fact]
        public void ExportedQuestionsReadBackWithTheirBandsAndResults()
        {
            string strFile = Path.GetTempFileName();
            var arrQuestions = new[] { new Questions { QuestionId = 4, ProfileId = 2, Question = "Years in trade", FieldType = 1,
                lstQuestionDetails = new List<QuestionnaireDetails> { new QuestionnaireDetails { QuestionDetailId = 9, TextValue1 = "0", TextValue2 = "5", Points = 2.5m } },
                lstQuestionResult = new List<QuestionnaireResult> { new QuestionnaireResult { ResultId = 1, FromPoint = 0, ToPoint = 10, Remarks = "Low" } } } };
            Assert.True(Questionnaire.WriteToXML<Questions[]>(arrQuestions, strFile));

            // The error starts non-empty, so the assertion shows that a successful read clears it
            // to empty.
            string strError = "x";
            var arrRead = (Questions[])Questionnaire.XMLDeSerializer<Questions[]>(strFile, ref strError);
            Assert.Equal("", strError);
            Assert.Equal("Years in trade", arrRead[0].Question);
            Assert.Equal(2.5m, arrRead[0].lstQuestionDetails[0].Points);
            Assert.Equal("Low", arrRead[0].lstQuestionResult[0].Remarks);
            File.Delete(strFile);
        }

        [Fact]
        public void MissingFilesAndDocumentTypeDeclarationsAreRefused()
        {
            string strError = "unchanged";
            // A missing file gives null and leaves the error exactly as it was passed in.
            Assert.Null(Questionnaire.XMLDeSerializer<Questions[]>(Path.Combine(Path.GetTempPath(), "no-such-questionnaire.xml"), ref strError));
            Assert.Equal("unchanged", strError);

            string strFile = Path.GetTempFileName();
            // The DOCTYPE declares an internal entity. The reader must refuse the whole document,
            // giving null and an error rather than reading the empty root.
            File.WriteAllText(strFile, "<?xml version=\"1.0\"?><!DOCTYPE ArrayOfQuestions [<!ENTITY e \"x\">]><ArrayOfQuestions />");
            Assert.Null(Questionnaire.XMLDeSerializer<Questions[]>(strFile, ref strError));
            Assert.NotEqual("unchanged", strError);
            File.Delete(strFile);
        }
    }
}
