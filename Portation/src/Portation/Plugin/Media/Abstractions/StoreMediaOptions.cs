namespace Portation.Plugin.Media.Abstractions
{
    public class StoreMediaOptions
    {
		/// <summary>
		/// The constructor is protected, so only derived option types can be created.
		/// </summary>
		protected StoreMediaOptions() { }
		/// <summary>
		/// The subdirectory to store the photo. As photos may be modified after they are taken 
		/// (e.g. cropping, color adjustments), the media is always stored first in the app's local storage directory. 
		/// If a directory is specified to save the photo, after changes are made, the media is then moved to the custom 
		/// external directory location.
		/// </summary>
		/// <value>The name of the directory.</value>
		public string Directory { get; set; }

		/// <summary>
		/// If you would like to specify a specific file name set the name here.If no file name 
		/// is specified a guid will be generated.
		/// </summary>
		/// <value>The name of the file.</value>
		public string Name { get; set; }
    }
}
