/*
 * Time picker with a Canceled flag that other code sets and reads.
 */
using Xamarin.Forms;

namespace Portation
{
    public class CustomTimePicker : TimePicker
    {
        public bool Canceled { set; get; }
    }
}
