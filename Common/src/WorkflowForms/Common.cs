using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using System.Drawing;

namespace WorkflowForms
{
    /// <summary>
    /// Makes some common actions
    /// </summary>
    public static class Common
    {
        /// <summary>
        /// Moves from a toward b by the given fraction of the gap. Example: a=200, b=100,
        /// amount=0.25 gives 200 - 25 = 175. An amount outside 0..1 can make Convert.ToByte throw.
        /// </summary>
        private static byte MergeColorChannel(byte a, byte b, double amount)
        {
            byte min = a < b ? a : b;
            byte max = a > b ? a : b;
            byte step = Convert.ToByte((max - min) * amount);

            return (byte)(a < b ? a + step : a - step);
        }
        /// <summary>
        /// Mixes two colors
        /// </summary>
        /// <param name="color">First color</param>
        /// <param name="backColor">Second color</param>
        /// <param name="amount">Amount of second color in result color from 0..1</param>
        /// <returns>Mixed color</returns>
        public static Color BlendColors(Color color, Color backColor, double amount)
        {
            // Alpha is always forced to 255, so the transparency of either input is dropped.
            return Color.FromArgb(
                255,
                MergeColorChannel(color.R, backColor.R, amount),
                MergeColorChannel(color.G, backColor.G, amount),
                MergeColorChannel(color.B, backColor.B, amount)
            );
        }

        /// <summary>
        /// Инвертирует цвет
        /// </summary>
        /// <param name="color">Исходный цвет</param>
        /// <returns>Инвертированный цвет</returns>
        public static Color InvertColor(Color color)
        {
            // Each channel is mirrored around 255, e.g. R=30 becomes 225; this overload of
            // FromArgb also yields full alpha.
            return Color.FromArgb(255 - color.R, 255 - color.G, 255 - color.B);
        }

        /// <summary>
        /// Возвращает полное имя файла учитывая переданное расширение для каталога Temp.
        /// </summary>
        /// <param name="extension">Расширение файла</param>
        /// <returns>Полное имя файла</returns>
        public static string GetRandomTempFileName(string extension)
        {
            // GetRandomFileName only builds a name, so no file is created on disk here.
            string str = System.IO.Path.GetRandomFileName();
            str = System.IO.Path.ChangeExtension(str, extension);
            str = System.IO.Path.Combine(System.IO.Path.GetTempPath(), str);
            return str;
        }

        /// <summary>
        /// Возвращает true если входимость регулярного выражения total_count больше 0
        /// </summary>
        /// <param name="value"></param>
        /// <param name="regExp"></param>
        /// <returns></returns>
        public static bool IsMatchRegExp(string value, Regex regExp)
        {
            MatchCollection matches = regExp.Matches(value);
            return matches.Count > 0;
        }

        /// <summary>
        /// Возвращает true если входимость wildcard total_count больше 0
        /// </summary>
        /// <param name="value"></param>
        /// <param name="wildcard"></param>
        /// <returns></returns>
        public static bool IsMatchWildcard(string value, string wildcard)
        {
            // The pattern is wrapped in ".*" on both sides, so the wildcard may match anywhere
            // inside the value, not just the whole value. Example: "a*c" matches "xxabcyy".
            // Matching ignores case.
            string re = "^.*" + Regex.Escape(wildcard).Replace("\\*", ".*").Replace("\\?", ".") + ".*$";
            return IsMatchRegExp(value, new Regex(re, RegexOptions.IgnoreCase));
        }

        /// <summary>
        /// Возвращает список строк, соответствующих указанному regexp
        /// </summary>
        /// <param name="value"></param>
        /// <param name="regExp"></param>
        /// <param name="varName"></param>
        /// <returns></returns>
        public static List<string> GetMatchedTexts(string value, Regex regExp, string varName)
        {
            List<string> strList = new List<string>();
            MatchCollection matches = regExp.Matches(value);
            foreach (Match m in matches)
            {
                // A match where the named group did not take part adds an empty string, so the
                // list always has one entry per match.
                strList.Add(m.Groups[varName].Value);
            }
            return strList;
        }

        /// <summary>
        /// Открывает стандартный Windows Dialog с возможностью выбора файла
        /// </summary>
        /// <param name="title">Заголовок диалога</param>
        /// <param name="filter">Фильтр отображения файлов (свойство для Windows forms)</param>
        /// <param name="multiSelect">True в случае если можно выбирать несколько файлов</param>
        /// <param name="filterAndroid">Фильтр отображения файлов (свойство для Android Xamarin)</param>
        /// <param name="filterIos">Фильтр отображения файлов (свойство для iOS Xamarin)</param>
        /// <returns>Список полных имен выбранных файлов</returns>
        public static async Task<List<string>> GetFileNamesFromFileDialog(string title, string filter, bool multiSelect, string filterAndroid, string filterIos)
        {
            FileDialog fileDialog = new FileDialog
            {
                Title = title,
                FilterAndroid = filterAndroid,
                FilterIos = filterIos,
                Filter = filter,
                Multiselect = multiSelect
            };
            
            List<string> files = new List<string>();
            // On cancel the result stays an empty list, never null.
            if (await fileDialog.ShowDialog() == DialogResult.OK)
            {
                // Считываем файлы 
                files = fileDialog.FileNames.ToList();
            }

            return files;
        }
        /// <summary>
        /// Создает папку в соответствии с файловым именем
        /// </summary>
        /// <param name="fileName">Имя файла с путем</param>
        /// <returns>Исходное имя файла</returns>
        public static string CreateFolderIfNotExist(string fileName)
        {
            // GetDirectoryName returns null or empty for a bare name or a root, and
            // CreateDirectory throws on those.
            string tempPath = System.IO.Path.GetDirectoryName(fileName);
            if (!System.IO.Directory.Exists(tempPath))
                System.IO.Directory.CreateDirectory(tempPath);
            return fileName;
        }

        /// <summary>
        /// Removes invalid path chars from path including wildcards * and ? (for Windows)
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string TrimPathInvalidChars(string fileName)
        {
            // Backslashes become the platform separator first, so a Windows-style path still
            // splits into folders elsewhere. The colon is dropped too, which also strips a drive
            // letter such as "C:".
            return fileName.Replace('\\', System.IO.Path.DirectorySeparatorChar)
                .Replace("*", "").Replace("?", "").Replace("\"", "")
                .Replace("<", "").Replace(">", "").Replace("|", "")
                .Replace(":", "");
        }

        #region ИНН проверки
        /// <summary>
        /// Weighted sum of the first nine digits with the weights 2,4,10,3,5,9,4,6,8. The caller
        /// passes a string that holds at least nine digits.
        /// </summary>
        private static int GetINNSum10(string inn)
        {
            return 2 * int.Parse(inn.Substring(0, 1)) +
                        4 * int.Parse(inn.Substring(1, 1)) +
                        10 * int.Parse(inn.Substring(2, 1)) +
                        3 * int.Parse(inn.Substring(3, 1)) +
                        5 * int.Parse(inn.Substring(4, 1)) +
                        9 * int.Parse(inn.Substring(5, 1)) +
                        4 * int.Parse(inn.Substring(6, 1)) +
                        6 * int.Parse(inn.Substring(7, 1)) +
                        8 * int.Parse(inn.Substring(8, 1));
        }

        /// <summary>
        /// Проверяет корректность структуры ИНН
        /// </summary>
        /// <param name="inn"></param>
        /// <returns></returns>
        public static bool IsINN(string inn)
        {
            try
            {
                // long.Parse accepts a leading sign or surrounding white space, so the length
                // check below still matters.
                long.Parse(inn);
            }
            catch
            {
                return false;
            }
            if (inn.Length != 10 && inn.Length != 12)
                return false;
            if (inn.Length == 10)
            {
                int checkDigit = 0;
                try
                {
                    // The check digit is the weighted sum modulo 11, then modulo 10, so a
                    // remainder of 10 becomes 0.
                    checkDigit = GetINNSum10(inn) % 11 % 10;
                }
                catch
                {
                    return false;
                }
                if (int.Parse(inn.Substring(9, 1)) == checkDigit)
                    return true;
                return false;
            }
            else
            {
                int checkDigit11 = 0;
                int checkDigit12 = 0;
                try
                {
                    // For 12 digits the 11th digit uses weight 7 on the first digit and the
                    // 10-digit weights on digits 2..10. The 12th digit uses weights 3 and 7 on the
                    // first two digits and the same weights on digits 3..11.
                    checkDigit11 = (7 * int.Parse(inn.Substring(0, 1)) + GetINNSum10(inn.Substring(1, 10))) % 11 % 10;
                    checkDigit12 = (3 * int.Parse(inn.Substring(0, 1)) + 7 * int.Parse(inn.Substring(1, 1)) + GetINNSum10(inn.Substring(2, 10))) % 11 % 10;
                }
                catch
                {
                    return false;
                }
                if (int.Parse(inn.Substring(10, 1)) == checkDigit11 && int.Parse(inn.Substring(11, 1)) == checkDigit12)
                    return true;
                return false;
            }
        }

        private static Regex kppRegex;
        /// <summary>
        /// Проверяет корректность структуры КПП
        /// </summary>
        /// <param name="kpp"></param>
        /// <returns></returns>
        public static bool IsKPP(string kpp)
        {
            // The regex is created lazily on first call; two threads may both build it, which only
            // costs an extra instance.
            if (kppRegex == null)
                kppRegex = new Regex(@"\d{4}[\dA-Z][\dA-Z]\d{3}");
            // The pattern has no anchors, so any string that holds a nine-character match inside
            // it also passes.
            return kppRegex.IsMatch(kpp);
        }

        /// <summary>
        /// Проверяет корректность структуры ОГРН
        /// </summary>
        /// <param name="ogrn"></param>
        /// <returns></returns>
        public static bool IsOGRN(string ogrn)
        {
            long number = -1;
            try
            {
                number = long.Parse(ogrn);
            }
            catch
            {
                return false;
            }
            if (ogrn.Length != 13 && ogrn.Length != 15)
                return false;
            if (ogrn.Length == 13)
            {
                // The 13-digit form drops the last digit, takes the rest modulo 11, and a
                // remainder of 10 counts as 0. The double arithmetic keeps exact results only
                // while the number fits in the 53-bit mantissa.
                int remainder = (int)(Math.Floor((double)number / 10.0 % 11.0));
                int checkDigit13 = -1;
                if (remainder == 10)
                    checkDigit13 = 0;
                else
                    checkDigit13 = remainder;
                if (int.Parse(ogrn.Substring(12, 1)) == checkDigit13)
                    return true;
                return false;
            }
            // The 15-digit form uses modulo 13, then keeps the last digit of the remainder.
            int checkDigit15 = (int)Math.Floor((double)number / 10.0 % 13.0) % 10;
            if (int.Parse(ogrn.Substring(14, 1)) == checkDigit15)
                return true;
            return false;
        }

        private static Regex snilsRegex;
        /// <summary>
        /// Проверяет корректность структуры СНИЛС
        /// </summary>
        /// <param name="snils"></param>
        /// <returns></returns>
        public static bool IsSNILS(string snils)
        {
            if (snilsRegex == null)
                snilsRegex = new Regex(@"^(\d{11}|\d{3}[- ]\d{3}[- ]\d{3}[- ]\d{2})$");
            Match m = snilsRegex.Match(snils);
            if (!m.Success)
                return false;
            byte[] digits = new byte[11];
            long ulNumber = 0;
            int ulChecksum; // Контрольное число
            int ulCheckPassed; // Расчётное контрольное число
            int j = 0;
            for (int i = 0; i < snils.Length; i++)
                if (char.IsDigit(snils[i]))
                {
                    byte x = (byte)(snils[i] - '0');
                    digits[j++] = x;
                    ulNumber = ulNumber * 10 + x;
                }
            // Выделяем номер и контрольное число
            if (ulNumber / 100 <= 1001998)
                return true;
            ulChecksum = digits[9] * 10 + digits[10];
            // Вычисляем контрольное число на основе номера
            ulCheckPassed = 0; // контрольное число, подсчитанное для данного номера
            for (int i = 0; i < 9; i++)
                ulCheckPassed += digits[i] * (9 - i);
            while (true)
            {
                // A sum under 100 must equal the check number. 100 and 101 map to 00, and larger
                // sums are reduced modulo 101 and tested again. Example: a sum of 205 becomes 3.
                if (ulCheckPassed < 100)
                    return ulChecksum == ulCheckPassed;
                if (ulCheckPassed < 102)
                    return ulChecksum == 0;
                ulCheckPassed %= 101;
            }
        }

        /// <summary>
        /// Проверяет что строка email - e-mail
        /// </summary>
        /// <param name="email"></param>
        /// <returns></returns>
        public static bool IsEmail(string email)
        {
            // \w matches Unicode letters, so addresses with non-Latin names also pass.
            Regex regex = new Regex(@"^\w+([-+.']?\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$");
            return regex.IsMatch(email);
        }

        /// <summary>
        /// Equality goes through ScalarEquals, but hashing uses the raw object's hash, so two
        /// values that this comparer calls equal may still land in different hash buckets.
        /// </summary>
        private sealed class ScalarEqualityComparer : IEqualityComparer<object> {

            public bool Equals(object x, object y)
            {
                return ValueConverter.ScalarEquals(x, y);
            }
            
            public int GetHashCode(object obj)
            {
                // Throws on a null key.
                return obj.GetHashCode();
            }
        }

        private static ScalarEqualityComparer scalarEqualityComparer = new ScalarEqualityComparer();

        public static IEqualityComparer<object> GetScalarEqualityComparer()
        {
            return scalarEqualityComparer;
        }


        #endregion

        #region BackgroundWorker methods
        public static void CreateBackgroundWorker(ref System.ComponentModel.BackgroundWorker backgroundWorker, System.ComponentModel.DoWorkEventHandler backgroundWorkerDoWork, System.ComponentModel.RunWorkerCompletedEventHandler backgroundWorkerCompleted)
        {
            // The new worker is written back through ref, so the caller's field holds it.
            backgroundWorker = new System.ComponentModel.BackgroundWorker();
            backgroundWorker.WorkerSupportsCancellation = true;
            backgroundWorker.DoWork += backgroundWorkerDoWork;
            backgroundWorker.RunWorkerCompleted += backgroundWorkerCompleted;
        }

        public static void RemoveBackgroundWorker(ref System.ComponentModel.BackgroundWorker backgroundWorker)
        {
            // Only requests cancellation; the DoWork handler must check CancellationPending for
            // the work to stop.
            backgroundWorker.CancelAsync();
        }
        #endregion

        public static async Task StreamCopyTo(this System.IO.Stream sourceStream,System.IO.Stream targetStream, int bufferLength)
        {
            await sourceStream.CopyToAsync(targetStream, bufferLength)
                .ConfigureAwait(false);
        }

        public static void AddValueToDictionary<TKey, TValue>(
            this Dictionary<TKey, TValue> dictionary, TKey key, TValue value,
            string keyExistsException, params string[] exceptionParams)
        {
            if (dictionary.ContainsKey(key))
            {
                // The key is always format argument {0}, and any extra parameters follow as {1},
                // {2} and so on.
                if (exceptionParams == null)
                    throw new ArgumentException(string.Format(keyExistsException, key.ToString(), exceptionParams));
                else
                    throw new ArgumentException(string.Format(keyExistsException, (new string[] {key.ToString() }.Concat(exceptionParams)).ToArray()));
            }
            else
            {
                dictionary.Add(key, value);
            }
        }
    }
}
