using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using WorkflowForms;

namespace Common
{
    /// <summary>
    /// Serves localized text from embedded tab-separated resources. Init must run first: until then
    /// strings is null and every lookup fails, including error text built elsewhere.
    /// </summary>
    public static class StringManager
    {
        /// <summary>
        /// Both cultures start as en-US. Lookups use the parent name, so "en-US" reads the "en"
        /// entry.
        /// </summary>
        public static CultureInfo SystemCultureInfo { get; private set; } = CultureInfo.GetCultureInfo("en-US");
        public static CultureInfo LogCultureInfo { get; private set; } = CultureInfo.GetCultureInfo("en-US");

        /// <summary>
        /// Хэш с языками, на которые можно будет перевести интерфейс.
        /// </summary>
        private static readonly HashSet<string> allowedLocales = new HashSet<string>();
        private static Dictionary<string, LocaleString> strings;

        // для коротких названий языков сделаем константы, чтобы не было недоразумений при их указании
        const string ruLocale = "ru";
        const string enLocale = "en";
        const string uaLocale = "uk";

        public static bool SystemLocaleIsRu => SystemCultureInfo.Parent.Name == ruLocale;
        public static bool SystemLocaleIsUa => SystemCultureInfo.Parent.Name == uaLocale;

        /// <summary>
        /// After this call the setters accept only cultures whose parent is "ru" or "en".
        /// </summary>
        public static void Init()
        {
            //1. Инициализация словаря строк
            strings = new Dictionary<string, LocaleString>();

            //2. Заполнение HashSet разрешенных к использованию локалей
            allowedLocales.Add(ruLocale);
            allowedLocales.Add(enLocale);
            
            var ruStrings = new Dictionary<string, string>();
            var enStrings = new Dictionary<string, string>();

            //3. Считывание всех ключей-значений из ресурса Common.MultiLanguage.ru_strings.locale
            using (Stream ruStream = AssemblyKeeper.GetAssembly("Common").GetManifestResourceStream("Common.MultiLanguage.ru_strings.locale"))
            using (StreamReader ruStreamReader = new StreamReader(ruStream))
            {
                string ruLine;
                while ((ruLine = ruStreamReader.ReadLine()) != null)
                {
                    // Each line must be key, tab, value. A line without a tab throws on kv[1], and
                    // a repeated key throws on Add.
                    var kv = ruLine.Split("\t");
                    ruStrings.Add(kv[0], kv[1]);
                }

                //4. Считывание всех ключей-значений из ресурса Common.MultiLanguage.en_strings.locale
                using (Stream enStream = AssemblyKeeper.GetAssembly("Common").GetManifestResourceStream("Common.MultiLanguage.en_strings.locale"))
                using (StreamReader enStreamReader = new StreamReader(enStream))
                {
                    string enLine;
                    while ((enLine = enStreamReader.ReadLine()) != null)
                    {
                        var kv = enLine.Split("\t");
                        enStrings.Add(kv[0], kv[1]);
                    }

                    //5. Заполнение словаря строк
                    InitStrings(ruStrings, enStrings);
                }
            }
        }

        /// <summary>
        /// Заполнить strings (LocaleString) данными из ruStrings и enStrings
        /// </summary>
        private static void InitStrings(Dictionary<string, string> ruStrings, Dictionary<string, string> enStrings)
        {
            //Каждый ключ из enStrings должен присутствовать в ruStrings.
            foreach (var ks in ruStrings)
            {
                strings.Add(ks.Key, new LocaleString() { Strings = new Dictionary<string, string> { { "ru", ks.Value } } });
            }

            // Every English key must already exist from the Russian file, otherwise the indexer
            // throws KeyNotFoundException. A Russian key without English text fails only when read
            // in English.
            foreach (var ks in enStrings)
            {
                strings[ks.Key].Strings.Add("en", ks.Value);
            }
        }

        /// <summary>
        /// Получить строку для логов на текущей локали
        /// </summary>
        public static string GetLogString(string key)
            => GetString(key, LogCultureInfo);

        /// <summary>
        /// Interface-language text. As with GetLogString, a literal backslash-n or backslash-r in
        /// the single-line resource value becomes a real line break.
        /// </summary>
        public static string GetSysString(string key)
            => GetString(key, SystemCultureInfo);

        /// <summary>
        /// Получить строку на заданной локали
        /// </summary>
        private static string GetString(string key, CultureInfo culture) =>
            strings[key].Strings[culture.Parent.Name].Replace("\\r", "\r").Replace("\\n", "\n");


        /// <summary>
        /// Устанавливает системную локаль из строки, если она поддерживается, в противном случае выбрасывает исключение
        /// </summary>
        public static void SetSystemLocale(string localeString)
            => SetSystemLocale(CultureInfo.GetCultureInfo(localeString));

        /// <summary>
        /// Устанавливает локаль логгера из строки, если она поддерживается, в противном случае выбрасывает исключение
        /// </summary>
        public static void SetLogLocale(string localeString)
            => SetLogLocale(CultureInfo.GetCultureInfo(localeString));

        /// <summary>
        /// Устанавливает системную локаль, если она поддерживается, в противном случае выбрасывает исключение
        /// </summary>
        public static void SetSystemLocale(CultureInfo systemCultureInfo)
        {
            // Compared by parent name, so "ru-RU" passes. An unsupported culture leaves the
            // current one unchanged, and the error text uses the log locale.
            if (allowedLocales.Contains(systemCultureInfo.Parent.Name))
                SystemCultureInfo = systemCultureInfo;
            else
                throw new Exception(string.Format(GetLogString("set_system_locale_failed"), systemCultureInfo.Name));
        }

        /// <summary>
        /// Устанавливает локаль логгера, если она поддерживается, в противном случае выбрасывает исключение
        /// </summary>
        public static void SetLogLocale(CultureInfo logCultureInfo)
        {
            if (allowedLocales.Contains(logCultureInfo.Parent.Name))
                LogCultureInfo = logCultureInfo;
            else
                throw new Exception(string.Format(GetLogString("set_log_locale_failed"), logCultureInfo.Name));
        }
    }
}
