/*
 * Stores a serializable object in player prefs as a Base64 string of BinaryFormatter bytes. Save
 * and Load use ObscuredPrefs when encryptMe is set and plain PlayerPrefs otherwise, so a value
 * must be read back with the same setting it was written with. The other helpers do the same
 * encoding without touching prefs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System;

public class PlayerPrefsSerializer {
	/// <summary>
	/// One formatter is shared by every method.
	/// </summary>
	public static BinaryFormatter bf = new BinaryFormatter();
	
	public static bool encryptMe = true;
	
	public static void Save( string prefKey, object serializableObject ) {
		MemoryStream ms = new MemoryStream();
		bf.Serialize( ms, serializableObject );
		string result = Convert.ToBase64String( ms.ToArray() );
		
		if( encryptMe ) {
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString( prefKey, result );
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
		}else{
			PlayerPrefs.SetString( prefKey, result );
			PlayerPrefs.Save();
		}
	}
	
	/// <summary>
	/// Returns default(T), which is null for classes, when the key is absent, and callers use this
	/// to detect a first run.
	/// </summary>
	public static T Load<T>( string prefKey ) {
		string data;
		
		if( encryptMe ) {
			if( !CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey( prefKey ) ) {
				return default(T);
			}
			
			data = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString( prefKey );
		}else{
			if( !PlayerPrefs.HasKey( prefKey ) ) {
				return default(T);
			}
			
			data = PlayerPrefs.GetString( prefKey );
		}

		MemoryStream newMS = new MemoryStream( Convert.FromBase64String( data ) );
		return (T)bf.Deserialize( newMS );
	}
	
	public static string EncodeToString( object serializableObject ) {
		MemoryStream ms = new MemoryStream();
		bf.Serialize( ms, serializableObject );
		return Convert.ToBase64String( ms.ToArray() );
	}
	
	/// <summary>
	/// Returns object, so callers must cast the result again.
	/// </summary>
	public static object LoadFromData<T>( string data ) 
	{
		MemoryStream newMS = new MemoryStream( Convert.FromBase64String( data ) );
		return (T)bf.Deserialize( newMS );
	}
	
	public static byte[] EncodeToBytes( object serializableObject ) {
		MemoryStream ms = new MemoryStream();
		bf.Serialize( ms, serializableObject );
		return ms.ToArray();
	}
	
	public static object LoadFromMemoryStream<T>( MemoryStream dataStream ) {
		return (T)bf.Deserialize( dataStream );
	}
}
