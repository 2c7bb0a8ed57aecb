using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;

namespace SelfUpdater.ViewModel
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// Initializes a new instance of the ViewModelLocator class.
        /// </summary>
        public ViewModelLocator()
        {
            // Every view model lookup goes through the SimpleIoc default container.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            // Registered without a key, so Main returns the same MainViewModel instance on every
            // call.
            SimpleIoc.Default.Register<MainViewModel>();
        }

        /// <summary>
        /// Gets the Main property.
        /// </summary>
        public MainViewModel Main
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }

        /// <summary>
        /// Cleans up all the resources.
        /// </summary>
        public static void Cleanup()
        {
            // NOTE: Do not clean up
        }
    }
}
