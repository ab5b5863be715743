/*
 * Adapts a C# delegate to Android's click listener interface; a null action makes clicks do
 * nothing.
 */
using System;
using Android.Views;
using Java.Lang;

namespace CPRMeter.Droid.Utils
{
	public class OnClickListenerImpl : Java.Lang.Object, View.IOnClickListener
	{
		private readonly Action<View> _onClickAction;

		public OnClickListenerImpl(Action<View> onClickAction = null)
		{
			_onClickAction = onClickAction;
		}

		public void OnClick(View v)
		{
			_onClickAction?.Invoke(v);
		}
	}
}
