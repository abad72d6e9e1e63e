/*
 * Two WPF value converters turn a call state into an icon resource from the application's fifth
 * merged dictionary. Each derives from FrameworkElement so that its States dependency property can
 * be set or bound in XAML. Convert uses States to decide which enum the bound value is:
 * StatesType.Default reads it as GenALARM_CALL_STATE through ThreeState, and any other StatesType
 * reads it as CallItemViewStateEnum through Default. The two converters differ only in ThreeState.
 */
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace SharedStyles {

  using System;
  using System.Globalization;
  using System.Windows;
  using System.Windows.Data;


  /// <summary>
  /// Icona per tipo di stato chiamata.
  /// </summary>
  public class IconStyleConverter : FrameworkElement, IValueConverter {

    /// <summary>
    /// Registered with StatesType.Default as its default value, so a converter declared without
    /// States treats bound values as GenALARM_CALL_STATE.
    /// </summary>
    public static readonly System.Windows.DependencyProperty StatesProperty =
      System.Windows.DependencyProperty.Register("States", typeof(StatesType), typeof(IconStyleConverter), new PropertyMetadata(StatesType.Default));

    public StatesType States {
      get { return (StatesType)GetValue(StatesProperty); }
      set { SetValue(StatesProperty, value); }
    }

    /// <summary>
    /// The method named ThreeState handles StatesType.Default and Default handles every other
    /// StatesType; the bound value must be of the enum matching that choice for the cases below to
    /// match as named.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
      if (States == StatesType.Default) {
        return ThreeState(value);
      } else {
        return Default( value );
      }
    }

    private object Default(object value) {

      // Incoming and outgoing missed calls share the MissedCall key; a numeric value outside the
      // listed members falls through and returns null.
      switch ((CallItemViewStateEnum)value) {

        case CallItemViewStateEnum.OutgoingMissed:
          return Application.Current.Resources.MergedDictionaries[4]["MissedCall"];

        case CallItemViewStateEnum.IncomingMissed:
          return Application.Current.Resources.MergedDictionaries[4]["MissedCall"];

        case CallItemViewStateEnum.IncomingDispatched:
          return Application.Current.Resources.MergedDictionaries[4]["ReceivedCall"];

        case CallItemViewStateEnum.OutgoingDispatched:
          return Application.Current.Resources.MergedDictionaries[4]["OutgoingCall"];

        case CallItemViewStateEnum.OutgoingAnswered:
          return Application.Current.Resources.MergedDictionaries[4]["OutgoingAnswered"];

        case CallItemViewStateEnum.IncomingTransferred:
          return Application.Current.Resources.MergedDictionaries[4]["TransferCall"];

        case CallItemViewStateEnum.IncomingUnknown:
          return Application.Current.Resources.MergedDictionaries[4]["IncomingUnknown"];

      }

      return null;
    }

    private object ThreeState(object value) {

      // Received and Made share the ReceivedCall key; any GenALARM_CALL_STATE value not listed
      // here returns null.
      switch ((pclibCS.Generated.GeneratedTables.GenALARM_CALL_STATE)value) {

        case pclibCS.Generated.GeneratedTables.GenALARM_CALL_STATE.Missed:
          return Application.Current.Resources.MergedDictionaries[4]["MissedCall"];

        case pclibCS.Generated.GeneratedTables.GenALARM_CALL_STATE.Received:
        case pclibCS.Generated.GeneratedTables.GenALARM_CALL_STATE.Made:
          return Application.Current.Resources.MergedDictionaries[4]["ReceivedCall"];

        case pclibCS.Generated.GeneratedTables.GenALARM_CALL_STATE.MadeAnswered:
          return Application.Current.Resources.MergedDictionaries[4]["OutgoingAnswered"];

        case pclibCS.Generated.GeneratedTables.GenALARM_CALL_STATE.Transferred:
          return Application.Current.Resources.MergedDictionaries[4]["TransferCall"];

        case pclibCS.Generated.GeneratedTables.GenALARM_CALL_STATE.Unknown:
          return Application.Current.Resources.MergedDictionaries[4]["IncomingUnknown"];

      }

      return null;
    }

    /// <summary>
    /// Throws, so bindings through this converter must be one-way.
    /// </summary>
    public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture ) {
      throw new NotImplementedException();
    }
  }


  public class IconStyleConverterForOutgoingCall : FrameworkElement, IValueConverter {

    public static readonly System.Windows.DependencyProperty StatesProperty =
      System.Windows.DependencyProperty.Register("States", typeof(StatesType), typeof(IconStyleConverterForOutgoingCall), new PropertyMetadata(StatesType.Default));

    public StatesType States {
      get { return (StatesType)GetValue(StatesProperty); }
      set { SetValue(StatesProperty, value); }
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
      if (States == StatesType.Default) {
        return ThreeState(value);
      } else {
        return Default(value);
      }
    }

    private object Default(object value) {

      // Maps CallItemViewStateEnum members to the same keys as IconStyleConverter.Default;
      // unlisted values return null.
      switch ((CallItemViewStateEnum)value) {

        case CallItemViewStateEnum.OutgoingMissed:
          return Application.Current.Resources.MergedDictionaries[4]["MissedCall"];

        case CallItemViewStateEnum.IncomingMissed:
          return Application.Current.Resources.MergedDictionaries[4]["MissedCall"];

        case CallItemViewStateEnum.IncomingDispatched:
          return Application.Current.Resources.MergedDictionaries[4]["ReceivedCall"];

        case CallItemViewStateEnum.OutgoingDispatched:
          return Application.Current.Resources.MergedDictionaries[4]["OutgoingCall"];

        case CallItemViewStateEnum.OutgoingAnswered:
          return Application.Current.Resources.MergedDictionaries[4]["OutgoingAnswered"];

        case CallItemViewStateEnum.IncomingTransferred:
          return Application.Current.Resources.MergedDictionaries[4]["TransferCall"];

        case CallItemViewStateEnum.IncomingUnknown:
          return Application.Current.Resources.MergedDictionaries[4]["IncomingUnknown"];

      }

      return null;
    }

    private object ThreeState(object value) {

      // Only Missed and Received have their own keys here. Every other state, including Made,
      // Transferred and Unknown, reaches OutgoingAnswered through default, so this method never
      // returns null. For example, Received gives OutgoingCall here but ReceivedCall in
      // IconStyleConverter.
      switch ((pclibCS.Generated.GeneratedTables.GenALARM_CALL_STATE)value) {

        case pclibCS.Generated.GeneratedTables.GenALARM_CALL_STATE.Missed:
          return Application.Current.Resources.MergedDictionaries[4]["MissedCall"];

        case pclibCS.Generated.GeneratedTables.GenALARM_CALL_STATE.Received:
          return Application.Current.Resources.MergedDictionaries[4]["OutgoingCall"];

        default:
          return Application.Current.Resources.MergedDictionaries[4]["OutgoingAnswered"];

      }

    }

    /// <summary>
    /// Throws as in IconStyleConverter, so a binding that writes back through this converter fails.
    /// </summary>
    public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture ) {
      throw new NotImplementedException();
    }
  }
}
