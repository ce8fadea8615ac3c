namespace velralix
{
/// <summary>
/// Wraps the "dlg/MsgBox" dialog, showing the given text through its m_msg variable.
/// </summary>
public class fgMsgBox
{
	fgMenuDialog _dialog;
	public bool IsOpen { get { return _dialog != null && _dialog.IsOpen; } }
	fgUIMessageCbk _callback;
	string _msg_prefix = "";

	public fgMsgBox(string text, string msg_prefix)
	{
		// initialisation du menu
		_dialog = fgGame.Get.Content.Load<fgMenuDialog>("dlg/MsgBox");
		_dialog.Variables.Add(new fgTextVariables("m_msg", text));
		_dialog.LoadContent();
		_msg_prefix = msg_prefix;
	}

	public void Open(fgUIMessageCbk callback)
	{
		_callback = callback;
		// Dialog messages pass through UIMessageCbk first, so "ok" closes the box before the
		// caller sees it.
		_dialog.Open(new fgUIMessageCbk(UIMessageCbk), EBGFX.BLOOM);
	}
	// a callback receiving the dialog messages
	bool UIMessageCbk(fgMenuDialog sender, string message)
	{
		// local management
		if (message == "ok") sender.Close();
		// forward the prefixed message to the caller's callback
		return (_callback == null || _callback(sender, _msg_prefix + message));
	}
}

}
