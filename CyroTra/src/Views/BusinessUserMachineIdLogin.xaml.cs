/*
 * Partial code-behind for a login user control whose only member here is a click handler with an
 * empty body.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace CyroTra.Views
{
    public partial class BusinessUserMachineIdLogin : UserControl
    {
        private void LoginWithUserMachineIdBtn_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
