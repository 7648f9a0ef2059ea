/*
 * Gives XAML bindings the shared App.ViewModel, so every page that binds through this locator
 * works on the same view model.
 */
namespace taldeTor.SnapACalorie.ViewModels
{
    public class ViewModelLocator
	{
		public CalorieItemViewModel CalorieItemViewModel
		{
			get
			{
				return App.ViewModel;
			}
		}
    }
}
