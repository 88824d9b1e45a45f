/*
 * Turns an ApplicationMode value into display text for one-way data binding by mapping each known
 * mode to a resource key and looking that key up in the application's resources. Conversion back
 * to an ApplicationMode is not supported.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Misaria.Norterel.Standalone.Administrate
{
    /// <summary>ApplicationModeそのものをUI表示用の文字列に変換するコンバータです。</summary>
    public class ApplicationModeConverter : IValueConverter
    {
        #region IValueConverter メンバ

        /// <summary>値のコンバート処理</summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The "as" cast yields null both for a null value and for any value that is not an
            // ApplicationMode, so both cases return an empty string.
            ApplicationMode? mode = value as ApplicationMode?;

            // modeがnullの場合
            if (mode.HasValue == false)
            {
                // 空文字を戻す
                return string.Empty;
            }

            string resourceKey = null;
            // Only ActiveDirectory and LocalAccount are mapped; any other enum value leaves
            // resourceKey null.
            switch (mode.Value)
            {
                case ApplicationMode.ActiveDirectory:
                    resourceKey = "Msg.ActiveDirectoryMode";
                    break;
                case ApplicationMode.LocalAccount:
                    resourceKey = "Msg.LocalAccountMode";
                    break;
            }

            // リソースキーが見つからない場合
            if (resourceKey == null)
            {
                return string.Empty;
            }

            // Returns the resource object itself, not a string built from it.
            return Application.Current.Resources[resourceKey];
        }

        /// <summary>逆変換処理（未対応）。</summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Throws on any call, so a binding that uses this converter must not write values
            // back.
            throw new NotImplementedException("not implemented.");
        }

        #endregion IValueConverter メンバ
    }
}
