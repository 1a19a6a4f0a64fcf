/*
 * Declares modal page navigation over Xamarin.Forms, set up through an INavigation.
 */
using Xamarin.Forms;

namespace CreditCardReader2.Interfaces
{
    public interface INavigationService
    {
        /// <summary>
        /// Init receives the Xamarin.Forms INavigation, and the two modal methods below take no
        /// navigation argument of their own.
        /// </summary>
        void Init(INavigation navigation);
        void PushModalAsync(Page page, bool animated);
        void PopModalAsync(bool animated);
    }
}
