/*
 * Declares one operation, opening the store review page for an app id.
 */
namespace CreditCardReader2.Interfaces
{
    public interface IRateService
    {
        void OpenStoreReviewPage(string appId);
    }
}
