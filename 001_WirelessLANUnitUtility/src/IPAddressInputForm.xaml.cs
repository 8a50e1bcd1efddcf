/*
 * Splits a dotted address across four text fields and joins them back, dropping leading zeros from
 * each part. The getter reads only the fields, so it returns whatever the user left in them.
 */
using System;
using System.Windows.Controls;

namespace WirelessLANUnitUtility
{
    /// <summary>
    /// Interaction logic for IPAddressInputForm.xaml
    /// </summary>
    public partial class IPAddressInputForm : UserControl
    {

        #region constructors

        public IPAddressInputForm()
        {


            InitializeComponent();


        }





        #endregion

        #region Properties
        private bool IsSetDefaultIP { get; set; }
        public string Address
        {
            set
            {
                try
                {
                    var ipaddres = value.Split('.');
                    // Short-circuiting matters here: for "" the first test fails and no later
                    // index is read, but for "10.0.1" reading ipaddres[3] throws, and the catch
                    // leaves every field unchanged.
                    if (!string.IsNullOrEmpty(ipaddres[0]) &&
                        !string.IsNullOrEmpty(ipaddres[1]) &&
                        !string.IsNullOrEmpty(ipaddres[2]) &&
                        !string.IsNullOrEmpty(ipaddres[3]))
                    {
                        IsSetDefaultIP = true;
                    }
                    // Parts are copied in order until a missing index throws, so for "" only the
                    // first field is cleared; parts after the fourth are ignored.
                    inputField1.Text = ipaddres[0];
                    inputField2.Text = ipaddres[1];
                    inputField3.Text = ipaddres[2];
                    inputField4.Text = ipaddres[3];
                }
                catch
                {

                }
            }
            get
            {
                var ipaddress = new[] { inputField1.Text, inputField2.Text, inputField3.Text, inputField4.Text };

                for (int i = 0; i < ipaddress.Length; i++)
                {
                    ipaddress[i] = ipaddress[i].TrimStart('0');
                    if (ipaddress[i].Equals(""))
                    {
                        ipaddress[i] = "0";
                    }
                }

                return String.Join(".", ipaddress);
            }
        }
        #endregion

    }
}
