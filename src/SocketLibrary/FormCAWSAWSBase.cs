using System;
using System.Windows.Forms;

namespace SocketLibrary
{
	/// <summary>
	/// Base class of the program's forms.
	/// </summary>
	public class FormCAWSAWSBase : System.Windows.Forms.Form
	{
	}
}
