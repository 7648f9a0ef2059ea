/*
 * Page holding a web browser that loads a fixed nutrition site as soon as the page is built, with
 * a back button that returns to the previous page in the navigation stack.
 */
using Microsoft.Phone;
using Microsoft.Phone.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Navigation;

namespace taldeTor.SnapACalorie.Views
{
    public partial class Nutrition : PhoneApplicationPage
    {
        public Nutrition()
        {
            InitializeComponent();

            webBrowser.Navigate(new Uri("http://nutrition.example"));
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.GoBack();
        }
    }
}
