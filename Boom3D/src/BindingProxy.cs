/*
 * A Freezable holding one arbitrary object in its Data dependency property, which defaults to
 * null; CreateInstanceCore supplies the new empty instance that Freezable copying needs.
 */
using System.Windows;

namespace Boom3D;

public class BindingProxy : Freezable
{
	#region UIElement Methods
	protected override Freezable CreateInstanceCore() => new BindingProxy();
	#endregion

	#region Properties
	public object Data
	{
		get => GetValue(DataProperty);
		set => SetValue(DataProperty, value);
	}
	#endregion

	#region Dependency property
	public static readonly DependencyProperty DataProperty
		= DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy), new UIPropertyMetadata(null));
	#endregion
}
