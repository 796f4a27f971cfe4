/*
 * One-way MvvmCross binding from a drawable name to a TextView. It sets the drawable either as the
 * view's background or as its start compound drawable. The name is lower-cased and looked up among
 * the application's drawables.
 */
using System;

using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;

using MvvmCross.Binding.Droid.Target;
using MvvmCross.Binding;

namespace VelvoVia.Droid
{	
	public class DrawableBackgroundCustomBinding:MvxAndroidTargetBinding
	{
		TextView _textView;
		bool asBackground;
		
		public DrawableBackgroundCustomBinding (TextView textView, bool asBackground):base(textView)
		{
			_textView=textView;
			this.asBackground = asBackground;
		}
		
		protected override void SetValueImpl (object target, object value)
		{
			// The target passed at update time replaces the TextView stored in the constructor.
			_textView = (TextView) target;
			SetValue(value);
		}
		
		
		public override void SetValue (object value)
		{
			Drawable drawable = null;
			string imageName = (string)value;
			if(asBackground)
			{
				// In background mode, a null or empty name leaves the current background
				// unchanged.
				if (!string.IsNullOrEmpty (imageName)) {       

					int resID = _textView.Resources.GetIdentifier (imageName.ToLower (), "drawable", _textView.Context.ApplicationContext.PackageName);
					_textView.SetBackgroundResource(resID);
				}
			}
			else
			{
				// In compound mode, a null or empty name clears the start drawable, because null
				// is passed to the setter.
				if (!string.IsNullOrEmpty (imageName)) {       

					int resID = _textView.Resources.GetIdentifier (imageName.ToLower (), "drawable", _textView.Context.ApplicationContext.PackageName);
					drawable = _textView.Resources.GetDrawable (resID);       
				}
				_textView.SetCompoundDrawablesRelativeWithIntrinsicBounds (drawable, null, null, null);
			}
		}
	       
		public override Type TargetType 
		{ 
			get { return typeof(string); } 
		}
		public override MvvmCross.Binding.MvxBindingMode DefaultMode { get { return MvxBindingMode.OneWay; } }

		  
	}

}
