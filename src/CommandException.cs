/*
 * Exception subclass that only forwards an optional message to the base Exception.
 */
using System;

public class CommandException : Exception {
	public CommandException(string message):base(message){		
	}
	public CommandException():base(){		
	}
}
