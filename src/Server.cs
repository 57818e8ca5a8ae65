/*
 * Value type grouping one server's id, name, IP, port and status; assigning it copies every field.
 */
using UnityEngine;

public struct Server {
	public int id;
	public string name;
	public string ip;
	public int port;
	public int status;
}
