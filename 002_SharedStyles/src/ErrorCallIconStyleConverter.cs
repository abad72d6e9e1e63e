/*
 * Converts an ErrorCallViewStateEnum value into a resource looked up by key in the application's
 * fifth merged resource dictionary, for bindings that show an icon or style per error state. Each
 * of the ten enum members has its own key, so adding a member needs a new case and a matching
 * resource.
 */
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace SharedStyles {
  using System;
  using System.Globalization;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Data;

  public class ErrorCallIconStyleConverter : IValueConverter {

    public object Convert( object value, Type targetType, object parameter, CultureInfo culture ) {

      // The value is unboxed to ErrorCallViewStateEnum here, so a null value fails at this cast
      // rather than reaching the null return below.
      switch ((ErrorCallViewStateEnum)value) {

        case ErrorCallViewStateEnum.BatteryFailure:
          // Index 4 is zero-based, so the icon dictionary must stay fifth in
          // Application.Resources.MergedDictionaries; a key that dictionary lacks yields null.
          return Application.Current.Resources.MergedDictionaries[4]["ErrorCallBatteryFailure"];

        case ErrorCallViewStateEnum.BatteryFailureEnd:
          return Application.Current.Resources.MergedDictionaries[4]["ErrorCallBatteryFailureEnd"];

        case ErrorCallViewStateEnum.AudioError:
          return Application.Current.Resources.MergedDictionaries[4]["ErrorCallAudio"];

        case ErrorCallViewStateEnum.AudioErrorEnd:
          return Application.Current.Resources.MergedDictionaries[4]["ErrorCallAudioEnd"];

        case ErrorCallViewStateEnum.StuckedButton:
          return Application.Current.Resources.MergedDictionaries[4]["ErrorCallStuckedButton"];

        case ErrorCallViewStateEnum.StuckedButtonEnd:
          return Application.Current.Resources.MergedDictionaries[4]["ErrorCallStuckedButtonEnd"];

        case ErrorCallViewStateEnum.RescueEnd:
          return Application.Current.Resources.MergedDictionaries[4]["ErrorCallRescueEnd"];

        case ErrorCallViewStateEnum.BatteryFailureSolved:
          return Application.Current.Resources.MergedDictionaries[4]["ErrorCallBatteryFailureSolved"];

        case ErrorCallViewStateEnum.AudioErrorSolved:
          return Application.Current.Resources.MergedDictionaries[4]["ErrorCallAudioSolved"];

        case ErrorCallViewStateEnum.StuckedButtonSolved:
          return Application.Current.Resources.MergedDictionaries[4]["ErrorCallStuckedButtonSolved"];

      }

      // Reached only for numbers outside the named members, such as a value cast from 10.
      return null;
    }

    public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture ) {
      throw new NotImplementedException();
    }
  }

}
