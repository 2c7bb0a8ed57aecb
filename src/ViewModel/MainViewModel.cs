/*
 * Empty MvvmLight view model with no properties or behaviour.
 */
using GalaSoft.MvvmLight;

namespace SelfUpdater.ViewModel
{
    public class MainViewModel : ViewModelBase
    {
        public MainViewModel()
        {

        }
    }
}
