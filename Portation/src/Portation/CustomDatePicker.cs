/*
 * Date picker with a Canceled flag that other code sets and reads.
 */
using Xamarin.Forms;

namespace Portation
{
    public class CustomDatePicker : DatePicker
    {
        public bool Canceled { set; get; }
    }
}
