#pragma warning disable 1591

namespace CPRMeter.Droid
{
	public partial class Resource
	{
		public partial class Style
		{
			
			// aapt resource value: 0x7f100000
			public const int CPRMeter_Splash = 2131755008;
			
			// aapt resource value: 0x7f100001
			public const int MainTheme = 2131755009;
			
			// aapt resource value: 0x7f100002
			public const int MainTheme_Base = 2131755010;
			
			static Style()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style()
			{
			}
		}
	}
}
#pragma warning restore 1591
