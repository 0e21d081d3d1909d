/*
 * The message box's icons, button positions and preset button sets. CPWSMessageBoxEx compares a
 * position's number with the button count and its name with "Button" + n.
 */
namespace De.Torderel.CPWS.Framework.Utils
{
	public enum CPWSMessageBoxIcon
	{
		Info,
		Warning,
		Error
	}

	public enum CPWSMessageBoxButton
	{
		None = 0,
		Button1 = 1,
		Button2 = 2,
		Button3 = 3
	}

	public enum CPWSMessageBoxButtons
	{
		OK,
		YesNoCancel,
		YesNo,
		CorrectReject
	}
}
