/*
 * Reports a failure by showing a fixed message box.
 */
using System.Windows;

namespace MelsaVia.Business
{
    public static class ErrorHand
    {
        public static void Hand()
        {
            MessageBox.Show("operation failed", "fail");
        }
    }
}
