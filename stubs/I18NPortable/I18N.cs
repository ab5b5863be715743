// Stand-in for I18NPortable 1.0 (not served here): I18N.Current with the indexer, Locale and PropertyChanged, loading
// the embedded "*.Locales.<locale>.txt" files of an assembly (one "key = value" a line, '#' comments, "\n" = newline).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;

namespace I18NPortable
{
    /// <summary>
    /// This interface has only these four members, while I18NPortable's II18N has more.
    /// </summary>
    public interface II18N : INotifyPropertyChanged
    {
        string this[string key] { get; }

        string Locale { get; set; }

        II18N Init(Assembly hostAssembly);
    }

    public class I18N : II18N
    {
        private static readonly Lazy<II18N> _current = new Lazy<II18N>(() => new I18N());
        private readonly Dictionary<string, Dictionary<string, string>> _locales = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, string> _strings = new Dictionary<string, string>();
        /// <summary>
        /// The not-found symbol and fallback locale are fixed here, while I18NPortable lets them be
        /// changed through SetNotFoundSymbol and SetFallbackLocale.
        /// </summary>
        private const string NotFoundSymbol = "?";
        private const string FallbackLocale = "en";
        private string _requestedLocale = "en";
        private string _locale;

        public static II18N Current => _current.Value;

        public event PropertyChangedEventHandler PropertyChanged;

        public string this[string key] =>
            key != null && _strings.TryGetValue(key, out var value) ? value : NotFoundSymbol + key + NotFoundSymbol;

        /// <summary>"en-US" falls back to "en", an unknown locale to the fallback locale.</summary>
        public string Locale
        {
            get => _locale ?? _requestedLocale;
            set
            {
                _requestedLocale = value;
                var resolved = Resolve(value);
                if (resolved == null || resolved == _locale)
                {
                    return;
                }
                _locale = resolved;
                _strings = _locales[resolved];
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Locale)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item"));
            }
        }

        public II18N Init(Assembly hostAssembly)
        {
            foreach (var name in hostAssembly.GetManifestResourceNames().Where(n => n.Contains(".Locales.") && n.EndsWith(".txt")))
            {
                var locale = Path.GetFileNameWithoutExtension(name);
                locale = locale.Substring(locale.LastIndexOf('.') + 1);
                using (var reader = new StreamReader(hostAssembly.GetManifestResourceStream(name)))
                {
                    _locales[locale] = Parse(reader);
                }
            }
            _locale = null;
            Locale = _requestedLocale;
            return this;
        }

        private string Resolve(string locale)
        {
            if (string.IsNullOrEmpty(locale))
            {
                return _locales.ContainsKey(FallbackLocale) ? FallbackLocale : null;
            }
            if (_locales.ContainsKey(locale))
            {
                return _locales.Keys.First(k => string.Equals(k, locale, StringComparison.OrdinalIgnoreCase));
            }
            var language = locale.Split('-', '_')[0];
            if (language != locale)
            {
                return Resolve(language);
            }
            return _locales.ContainsKey(FallbackLocale) ? FallbackLocale : null;
        }

        private static Dictionary<string, string> Parse(TextReader reader)
        {
            var strings = new Dictionary<string, string>();
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                line = line.Trim();
                int equals = line.IndexOf('=');
                if (line.Length == 0 || line.StartsWith("#") || equals <= 0)
                {
                    continue;
                }
                strings[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim().Replace("\\n", "\n");
            }
            return strings;
        }
    }
}
