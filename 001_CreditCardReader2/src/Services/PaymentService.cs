/*
 * Wraps the in-app billing plugin to buy a one-time product and to check whether it is already
 * owned. MakePurchase connects to the store, returns true right away if the product is already
 * owned, and otherwise starts a purchase and acknowledges it when the purchase succeeds.
 * User-facing errors are shown through alerts on the main thread. Every failure path returns false
 * instead of throwing.
 */
using Plugin.InAppBilling;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace CreditCardReader2.Services
{
    public class PaymentService
    {
        /// <summary>
        /// Returns true only when the product was already owned or the new purchase reached the
        /// Purchased state and was acknowledged. Any other state returns false and shows no alert.
        /// </summary>
        public async static Task<bool> MakePurchase(string productId)
        {
            try
            {
                // establish connection to play store
                if (!await CrossInAppBilling.Current.ConnectAsync(true))
                {
                    // Store calls may resume off the UI thread, so alerts are sent to the main
                    // thread. They are not awaited.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Application.Current.MainPage.DisplayAlert("Credit Card Reader", "Couldn't connect to store. Check your internet connection and try again.", "OK");
                    });
                    return false;
                }

                // check if already purchased
                var wasPurchased = await WasItemPurchased(productId);
                if (wasPurchased)
                    return true;

                // Try to purchase the item
                var purchase = await CrossInAppBilling.Current.PurchaseAsync(productId, ItemType.InAppPurchase);
                if (purchase == null)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Application.Current.MainPage.DisplayAlert("Credit Card Reader", "Unable to process payment. Please try again.", "OK");
                    });
                }
                else
                {
                    var id = purchase.Id;
                    var token = purchase.PurchaseToken;
                    var state = purchase.State;
                    if (state == Plugin.InAppBilling.PurchaseState.Purchased)
                    {
                        // successful
                        await CrossInAppBilling.Current.AcknowledgePurchaseAsync(token);
                        return true;
                    }

                }
            }
            catch
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Application.Current.MainPage.DisplayAlert("Credit Card Reader", "An error occured while processing payment. Please try again.", "OK");
                });
            }
            finally
            {
                // Runs on every exit from the try block, including the early returns, so the
                // connection opened above is always closed.
                await CrossInAppBilling.Current.DisconnectAsync();
            }

            return false;
        }

        /// <summary>
        /// Does not open a store connection itself. Any exception, or a null purchase list, gives
        /// false, so "not owned" and "could not check" look the same to the caller.
        /// </summary>
        public static async Task<bool> WasItemPurchased(string productId)
        {
            // ex. productId = "consumable.tokens100"
            var billing = CrossInAppBilling.Current;
            try
            {
                var purchases = await billing.GetPurchasesAsync(ItemType.InAppPurchase);

                var purchase = purchases?.Any(p => p.ProductId == productId);
                if (purchase.HasValue && purchase.Value)
                    return true;
            }
            catch (InAppBillingPurchaseException)
            {
                // Ignored as no connection
            }
            catch (Exception)
            {
                // Ignored
            }

            return false;
        }
    }
}
