using System.Collections.Generic;

namespace Common
{
    /// <summary>
    /// Модель строки с переводами на разные локали <br/>
    /// В поле Strings мапятся ключ локали и значение строки на этой локали
    /// </summary>
    class LocaleString
    {
        /// <summary>
        /// Keys are parent culture names such as "ru" and "en".
        /// </summary>
        public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
    }
}
