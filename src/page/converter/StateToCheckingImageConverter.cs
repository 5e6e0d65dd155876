/*
 * WPF binding converter that turns a port-check CheckState into the status icon to show: the fail,
 * pass or running image, or null (no image) for unchecked and any other value. Conversion is
 * one-way only, and ConvertBack throws NotSupportedException.
 */
using InitializationTool.src.model;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace InitializationTool.src.page.converter
{
    /// <summary>
    /// 入力した値がOKかNGかを表す列挙子と、出力用のImage型を関連付けるクラス
    /// XAMLのバインドで利用する
    /// </summary>
    [ValueConversion(typeof(int), typeof(ImageSource))]
    public class StateToCheckingImageConverter : IValueConverter
    {
        /// <summary>
        /// 値を変換する処理
        /// 入力した値がOKかNGかによって、返却するImage型のデータが変わる
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object ret = null;

            // Unboxing throws if the bound value is null or is not a CheckState, so the binding
            // source must always supply one.
            switch ((CheckState)value)
            {
                // NG(ポートチェック失敗)
                case CheckState.NG:
                    // A new BitmapImage is created on every conversion, so bound elements never
                    // share an image instance.
                    ret = new BitmapImage(new Uri(@"../../../image/Button_PortCheck/FAIL.png", UriKind.Relative));
                    break;
                // OK(ポートチェック成功)
                case CheckState.OK:
                    ret = new BitmapImage(new Uri(@"../../../image/Button_PortCheck/PASS.png", UriKind.Relative));
                    break;
                // チェック中
                case CheckState.RUNNING:
                    ret = new BitmapImage(new Uri(@"../../../image/Button_PortCheck/Running.png", UriKind.Relative));
                    break;
                // 未チェック
                case CheckState.UNCHECKED:
                    // Returning null leaves the bound image empty while a port is still unchecked.
                    break;
                default:
                    break;
            }

            return ret;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
