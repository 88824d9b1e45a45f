/*
 * Sets up logging at startup and switches the UI language by merging a per-language string
 * dictionary into the application resources. FindResource calls and resource lookups by message id
 * elsewhere then resolve to the chosen language.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;

namespace Misaria.Norterel.Standalone.Administrate
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>起動時処理</summary>
        /// <remarks>App.configの設定でlog4netを構成する。</remarks>
        protected override void OnStartup(StartupEventArgs e)
        {
            // Logging is configured before base.OnStartup so that code run from the startup event
            // can already log.
            log4net.Config.XmlConfigurator.Configure();
            base.OnStartup(e);
        }

        /// <summary>OSの表示言語を設定する。</summary>
        public void SetDefaultCulture()
        {
            SetCultureResource(CultureInfo.InstalledUICulture.Name);
        }

        /// <summary>UIカルチャを設定し、その言語の文字列リソースを読み込む（ない言語は英語）。</summary>
        /// <param name="cultureCode">カルチャコード</param>
        public void SetCultureResource(string cultureCode)
        {
            var culture = new CultureInfo(cultureCode);
            Thread.CurrentThread.CurrentUICulture = culture;
            // The culture is also set as the default so that threads started later use the same UI
            // culture.
            CultureInfo.DefaultThreadCurrentUICulture = culture;

            ResourceDictionary strings;
            try
            {
                // For example, ja-JP gives ja and loads StringResource.ja.xaml. An IOException,
                // such as for a language without that file, falls back to English.
                strings = (ResourceDictionary)LoadComponent(new Uri("Resources/StringResource." + culture.TwoLetterISOLanguageName + ".xaml", UriKind.Relative));
            }
            catch (IOException)
            {
                strings = (ResourceDictionary)LoadComponent(new Uri("Resources/StringResource.en.xaml", UriKind.Relative));
            }

            // Clearing first keeps only one string dictionary merged, but it also drops any other
            // merged dictionary.
            Resources.MergedDictionaries.Clear();
            Resources.MergedDictionaries.Add(strings);
        }
    }
}
