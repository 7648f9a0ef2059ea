namespace taldeTor.SnapACalorie.Resources
{
	/// <summary>
	/// Provides access to string resources.
	/// </summary>
	public class LocalizedStrings
	{
		/// <summary>
		/// Each LocalizedStrings gets its own Localization instance; the setter can replace it.
		/// </summary>
		private Localization _LocalizedResources = new Localization();

		public Localization LocalizedResources { get { return _LocalizedResources; } set { _LocalizedResources = value; } }
	}
}
