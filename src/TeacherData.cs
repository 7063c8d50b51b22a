/*
 * Reads values from a JSON string kept in PlayerPrefs under "TeacherData". getText parses it once
 * into a static cache shared by all instances, and cleanData drops that cache so the next getText
 * re-reads it.
 */
using System;
using UnityEngine;
using SimpleJSON;

[Serializable]
public class TeacherData : MonoBehaviour
{
		
		
		[NonSerialized]
		private static JSONNode _teacherData=null;


		public virtual string getText(string key)
		{
			if(_teacherData==null)
				_teacherData=JSON.Parse(PlayerPrefs.GetString("TeacherData"));

			string res=null;

			if(_teacherData!=null)
				res=_teacherData[key];
			
			// A missing cache or key yields this message string, never null.
			return res!=null?res:"cache is null or key not found";
		}

		public virtual JSONNode getData()
		{
			// This re-parses on every call and neither uses nor fills the cache.
			return JSON.Parse(PlayerPrefs.GetString("TeacherData"));
		}
		
		public virtual void cleanData()
		{
			_teacherData=null;
		}
		


}
