/*
 * Declares three state enums with explicit numeric values. The icon converters and the
 * outgoing-call filter in this document switch on CallItemViewStateEnum and
 * ErrorCallViewStateEnum, so changing a member's number changes what a stored value maps to.
 */
using System.Windows;
using System.Windows.Controls;

namespace SharedStyles {
  public enum CallItemViewStateEnum {
    IncomingDispatched = 0,
    IncomingMissed = 1,
    OutgoingDispatched = 2,
    OutgoingMissed = 3,
    OutgoingAnswered = 4,
    IncomingTransferred = 5,
    IncomingUnknown = 6,
  }

  public enum CheckingCallViewStateEnum {
    IncomingSuccess = 0,
    OutgoingSuccess = 1,
    IncomingFailed = 2,
    OutgoingFailed = 3,
  }

  public enum ErrorCallViewStateEnum {
    AudioError = 0,
    StuckedButton = 1,
    BatteryFailure = 2,
    RescueEnd = 3,
    AudioErrorSolved = 4,
    StuckedButtonSolved = 5,
    BatteryFailureSolved = 6,
    AudioErrorEnd = 7,
    StuckedButtonEnd = 8,
    BatteryFailureEnd = 9,
  }

}
