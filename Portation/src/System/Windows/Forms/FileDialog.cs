/*
 * Wraps the Xamarin.Essentials file picker in a WinForms-style dialog. Setting Filter rebuilds the
 * shared PickOptions: pipe-separated names are parsed into Portation.FileTypes flags, turned into
 * type strings by the IFileType dependency service, and joined with the raw entries from
 * FilterAndroid or FilterIos. Only the Filter setter triggers this rebuild, so the platform
 * filters must be set before Filter to take effect. ShowDialog then runs the picker on the main
 * thread and stores the chosen paths in FileNames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace System.Windows.Forms
{
    public class FileDialog : CommonDialog
    {
        /// <summary>
        /// Title and Filter both write into this one instance, which ShowDialog passes to the
        /// picker.
        /// </summary>
        PickOptions pickOptions = new PickOptions();

        private string filter;
        public string Title
        {
            get
            { 
                return pickOptions.PickerTitle;
            }
            set
            {
                pickOptions.PickerTitle = value;
            }
        }

        public string Filter
        { 
            get
            {
                return filter;
                    }
            set
            {
                filter = value;
                SetFileTypes();
            }
        }

        public string FilterAndroid { get; set; }
        public string FilterIos { get; set; }

        private void SetFileTypes()
        {
            // Parsed flags are ORed onto the All starting value; Enum.Parse throws on any segment
            // that is not a member name, including an empty one from "A||B".
            var fileType = Portation.FileTypes.All;
            DevicePlatform platform;
            var platformFilter = Array.Empty<string>();
            List<string> mimeTypeList = new List<string>();
            if (!string.IsNullOrWhiteSpace(Filter))
            {
                foreach (var type in Filter.Split('|'))
                {
                    fileType |= (Portation.FileTypes)Enum.Parse(typeof(Portation.FileTypes), type);
                }
            }
            // Every platform other than Android is handled as iOS.
            if (Device.RuntimePlatform == Device.Android)
            {
                platform = DevicePlatform.Android;
                // A null filter is treated as empty, and blank segments are dropped, so "a||b"
                // yields two entries.
                platformFilter = (FilterAndroid ?? string.Empty).Split('|').Where(s => !string.IsNullOrWhiteSpace(s)).ToArray();
            }
            else
            {
                platform = DevicePlatform.iOS;
                platformFilter = (FilterIos ?? string.Empty).Split('|').Where(s => !string.IsNullOrWhiteSpace(s)).ToArray();
            }

            mimeTypeList.AddRange(GetFileTypes(fileType));
            mimeTypeList.AddRange(platformFilter);
            // The dictionary holds only the current platform's key.
            pickOptions.FileTypes = new FilePickerFileType(new Dictionary<DevicePlatform, IEnumerable<string>> { { platform, mimeTypeList.ToArray() } });
        }

        private string[] GetFileTypes(Portation.FileTypes fileTypes)
        {
            return DependencyService.Get<Portation.Customs.IFileType>().GetFileTypes(fileTypes);
        }

        public string[] FileNames { get; protected set; }

        public bool Multiselect { get; set; }

        public override async Task<DialogResult> ShowDialog()
        {
            var result = new List<FileResult>();
            // In multi-select mode the picker's list replaces the result list rather than being
            // appended to it.
            await Device.InvokeOnMainThreadAsync(async () =>
            {
                if (!Multiselect)
                {
                    var answer = await FilePicker.PickAsync(pickOptions);
                    if (answer != null)
                    {
                        result.Add(answer);
                    }
                }
                else
                {
                    var answer = await FilePicker.PickMultipleAsync(pickOptions);
                    if (answer != null)
                    {
                        result = answer.ToList();
                    }
                }
            });
            FileNames = result.Select(s => s.FullPath).ToArray();
            // A cancelled pick leaves the list empty, giving Cancel and an empty FileNames array.
            return result.Count > 0 ? DialogResult.OK : DialogResult.Cancel;
        }
    }
}
