/*
 * WPF value converters that turn list items into display values for bindings: a side-type icon for
 * a card, a label name for a label field, and a font weight that marks cards with an exchange
 * label. The label-based converters compare a field's numeric value against the two exchange label
 * IDs. Each converter works in one direction only, since every ConvertBack throws
 * NotImplementedException, so the bindings that use them must stay one-way.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

using WSBSystem;
using WSBKernel;

using System.Resources;

namespace WSAListView
{
    public class ImageConverter : IValueConverter
    {
        internal BitmapImage doGetImageSourceFromResource(string psAssemblyName, string psResourceName)
        {
            Uri oUri = new System.Uri("pack://application:,,,/" + psAssemblyName + ";component/" + psResourceName, System.UriKind.RelativeOrAbsolute);
            BitmapImage oBitmapImage = new BitmapImage(oUri);

            return oBitmapImage;
        }

        public object Convert(object value, Type targetType,
                                               object parameter, System.Globalization.CultureInfo culture)
        {   
            // Stays null for values that are not cards and for side types other than single or
            // double, so the bound image shows nothing in those cases.
            BitmapImage imgSideIcon = null;

            if (value is WSCard)
            {
                WSCard oCard = (WSCard)value;
                // Double-sided and single-sided cards each map to their own icon in the images
                // folder of the WSAListView assembly.
                if (oCard.CardSideType == CARD_SIDE_TYPE.CST_Double)
                {
                    imgSideIcon = doGetImageSourceFromResource("WSAListView", "images/名片單雙面標示icon_雙.png");
                }
                else if (oCard.CardSideType == CARD_SIDE_TYPE.CST_Single)
                {
                    imgSideIcon = doGetImageSourceFromResource("WSAListView", "images/名片單雙面標示icon_單.png");
                }
                else
                    imgSideIcon = null;
            }
                return imgSideIcon;
        }
        /// <summary>
        /// Converting back from the view is unsupported and throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType,
                                  object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class LabelIDConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
                    object parameter, System.Globalization.CultureInfo culture)
        {
            // Starts empty, so a value that is not a WSField, or that holds a label ID other than
            // the two exchange labels, displays as an empty string.
            string strLabelName = "";
            if (value is WSField)
            {
                WSField field = value as WSField;
                // The field's numeric value is compared with the label ID enum cast to uint. The
                // matching label's display name then comes from the system's display card.
                if (field.ToValue() == (uint)WCLabelID.WCL_ShareDirExchange)
                {
                    strLabelName = WSSystem.GetSystem().GetDisplayCard().LabelName(WCLabelID.WCL_ShareDirExchange);
                }
                else if (field.ToValue() == (uint)WCLabelID.WCL_NameCardExchange)
                {
                    strLabelName = WSSystem.GetSystem().GetDisplayCard().LabelName(WCLabelID.WCL_NameCardExchange);
                }
            }
            return strLabelName;
        }

        public object ConvertBack(object value, Type targetType,
                                  object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class FontStyleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
                    object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is WSCard)
            {
                // Reads the card's label ID field. A missing field or any other label leaves the
                // text at normal weight, and only the two exchange labels make it bold.
                WSField field = ((WSCard)value).GetField(WCFieldID.WCFID_LabelID);
                if (field != null && (field.ToValue() == (uint)WCLabelID.WCL_ShareDirExchange ||
                    field.ToValue() == (uint)WCLabelID.WCL_NameCardExchange))
                {
                    return FontWeights.Bold;
                }
            }
            return FontWeights.Normal;
        }

        public object ConvertBack(object value, Type targetType,
                                  object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
