// Stand-in for the view model of an outside IP address control library that is not available
// here: the four number parts of an IPv4 address and the dotted text they make.
namespace IpAddressControl
{
    public class IpAddressViewModel : BaseViewModel
    {
        private string part1;
        private string part2;
        private string part3;
        private string part4;
        private bool isPart1Focused;

        public string Part1 { get { return part1; } set { part1 = value; PartChanged("Part1"); } }
        public string Part2 { get { return part2; } set { part2 = value; PartChanged("Part2"); } }
        public string Part3 { get { return part3; } set { part3 = value; PartChanged("Part3"); } }
        public string Part4 { get { return part4; } set { part4 = value; PartChanged("Part4"); } }

        /// <summary>
        /// Setting it to true puts the keyboard focus into the first part.
        /// </summary>
        public bool IsPart1Focused
        {
            get { return isPart1Focused; }
            set { isPart1Focused = value; OnPropertyChanged("IsPart1Focused"); }
        }

        /// <summary>
        /// The dotted address, e.g. "192.168.1.10"; an empty part stays empty ("192..1.10").
        /// </summary>
        public string AddressText
        {
            get { return part1 + "." + part2 + "." + part3 + "." + part4; }
        }

        private void PartChanged(string name)
        {
            OnPropertyChanged(name);
            OnPropertyChanged("AddressText");
        }
    }
}
