namespace Boom3D.Controls
{
    /// <summary>
    /// The settings check box: a <see cref="SwitchButton"/>, drawn with its switch template.
    /// </summary>
    public class BoomCheckBox : SwitchButton
    {
    }
}
