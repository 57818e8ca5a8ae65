/*
 * Declares an empty class with no fields or methods.
 */
using Mono.Data.Sqlite;
using LitJson;
using UnityEngine;

public class WeaponDao
{
	
}
