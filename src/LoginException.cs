/*
 * Exception subclass that only forwards an optional message to the base Exception.
 */
using System;

public class LoginException : Exception {
	
	public LoginException(String message):base(message)
	{		
	}
	
	public LoginException():base()
	{		
	}
}
