/*
 * Binding source holding two IP address sub-models; each setter raises OnPropertyChanged with the
 * property's name so bound views refresh when a sub-model is replaced.
 */
namespace MelsaVia.ChangePassword
{
    public class MainWindowViewModel:IpAddressControl.BaseViewModel
    {
        private IpAddressControl.IpAddressViewModel _IpAddressViewModel1;
        public IpAddressControl.IpAddressViewModel IpAddressViewModel1
        {
            get { return _IpAddressViewModel1; }
            set
            {
                _IpAddressViewModel1 = value;
                OnPropertyChanged("IpAddressViewModel1");
            }
        }

        private IpAddressControl.IpAddressViewModel _IpAddressViewModel2;
        public IpAddressControl.IpAddressViewModel IpAddressViewModel2
        {
            get { return _IpAddressViewModel2; }
            set
            {
                _IpAddressViewModel2 = value;
                OnPropertyChanged("IpAddressViewModel2");
            }
        }
        /// <summary>
        /// Creates both sub-models up front so bindings, and InputIPWindow's use of
        /// IpAddressViewModel1, find an object right after construction.
        /// </summary>
        public MainWindowViewModel()
        {
            IpAddressViewModel1 = new IpAddressControl.IpAddressViewModel();
            IpAddressViewModel2 = new IpAddressControl.IpAddressViewModel();
        }
    }
}
