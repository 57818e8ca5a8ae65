/*
 * Integer constants for five UI states, from INIT 0 to ALERT 4.
 */
using UnityEngine;

public class UIState {
	public const int INIT = 0;
	public const int IDLE = 1;
	public const int REFRESH = 2;
	public const int EXIT = 3;
	public const int ALERT = 4;
};
