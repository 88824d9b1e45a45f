/*
 * Button for the menu that adds a Selected flag; whenever the flag changes, the font weight
 * changes with it, bold when selected and normal otherwise. The callback runs only on changes, so
 * with the default of false the weight stays as styled until the flag is first set.
 */
using System.Windows;
using System.Windows.Controls;

namespace Misaria.Norterel.Standalone.Administrate.View
{
    /// <summary>メニューのボタン。選択中のボタンを太字で示す。</summary>
    public class MenuButton : Button
    {
        /// <summary>Selected依存関係プロパティ</summary>
        public static readonly DependencyProperty SelectedProperty = DependencyProperty.Register(
            "Selected", typeof(bool), typeof(MenuButton), new FrameworkPropertyMetadata(false, OnSelectedChanged));

        /// <summary>選択中かどうかを取得・設定する。</summary>
        public bool Selected
        {
            get { return (bool)GetValue(SelectedProperty); }
            set { SetValue(SelectedProperty, value); }
        }

        /// <summary>選択状態の変更を表示に反映する。</summary>
        private static void OnSelectedChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((MenuButton)obj).FontWeight = (bool)e.NewValue ? FontWeights.Bold : FontWeights.Normal;
        }
    }
}
