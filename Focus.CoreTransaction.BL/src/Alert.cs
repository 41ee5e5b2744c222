
/*
 * Alert implements IAlert and adds no state or behaviour beyond a parameterless constructor.
 */
namespace Focus.CoreTransaction.BL
{
    public class Alert : IAlert
    {
        public Alert()
        {
            
        }
    }
}
