namespace Focus.Masters.DataStructs
{
    public class QuestionnaireResult
    {
    }
}
