/*
 * Popup content offering to buy the app or keep using the trial. Both buttons close the hosting
 * popup; the buy button first opens the Marketplace details page.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using Microsoft.Phone.Tasks;

namespace taldeTor.SnapACalorie
{
    public partial class BuyNowControl : UserControl
    {
        private Popup popup;

        /// <summary>
        /// A control built without a popup has nothing to close, so its buttons leave it open.
        /// </summary>
        public BuyNowControl() : this(null) { }

        public BuyNowControl(Popup popup)
        {
            InitializeComponent();
            this.popup = popup;
        }

        private void btnBuyNow_Click(object sender, RoutedEventArgs e)
        {
            // With no content identifier set, the task opens the Marketplace page for this
            // application.
            MarketplaceDetailTask marketPlaceDetailTask = new MarketplaceDetailTask();
            marketPlaceDetailTask.Show();
            ClosePopup();
        }

        private void btnContinueTrial_Click(object sender, RoutedEventArgs e)
        {
            ClosePopup();
        }

        private void ClosePopup()
        {
            if (popup != null) { popup.IsOpen = false; }
        }
    }
}
