/*
 * Serializes the t, m and sn fields into a JSON object and prefixes it with the command string to
 * form one message.
 */
using UnityEngine;
using System.Net.Sockets;
using LitJson;

public class MessageStructure{
	public string command;
	public string t;
	public string sn;
	public string m;
	public MessageStructure(){
		
	}
	
	public string toJson()
	{
			JsonData jd=new JsonData();
			jd["t"]=t;
			jd["m"]=m;
			jd["sn"]=sn;
			return jd.ToJson ();
	}

	public string toCommand()
	{
		// The command is appended directly before the JSON text, with no separator, and is not
		// itself part of the JSON.
		return command+toJson ();
	}
}
