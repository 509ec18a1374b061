/*
 * Declares display ad sizes, each with its size as a Description attribute, and Tapjoy view types.
 */
using System.ComponentModel;

public enum TapjoyDisplayAdSize
{
  [Description("320x50")]
  SIZE_320X50,
  [Description("640x100")]
  SIZE_640X100,
  [Description("768x90")]
  SIZE_768X90
}

public enum TapjoyViewType
{
  OFFERWALL,
  FULL_SCREEN_AD,
  VIDEO_AD
}
