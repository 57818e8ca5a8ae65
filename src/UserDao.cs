/*
 * Declares an empty class with no fields or methods.
 */
using Mono.Data.Sqlite;
using LitJson;

public class UserDao
{
} 
