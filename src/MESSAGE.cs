namespace OLTLauncher
{
	// The message ids that the launchers wait for, as clsMessageComposer.MsgID numbers them.
	public enum MESSAGE
	{
		LOGIN_RESPONSE		= 1,
		DATA_INCOMING		= 0xf9,
		REQUEST_TIME_OUT	= 250,
		INCOMING_DATA		= 0xfb,
		DISCONNECT_PREPARE	= 0xfd
	}

	public enum LOGIN_RESPONSE
	{
		LR_ACCEPT = 0
	}
}
