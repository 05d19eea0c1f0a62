/*
 * Plain data for a car replay: each RecordElement snapshots a pose, steer angle and time, and
 * RecordData holds a list of them plus generic metadata slots, an object name, a file name and a
 * race mode.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;


namespace Recording
{
	/// <summary>
	/// A struct, so an element read from RecordList is a copy; edits to it do not reach the stored
	/// entry.
	/// </summary>
	public struct RecordElement
	{
		public RecordElement(Vector3 aPosition, Quaternion aRotation, float aSteerAngle, float aTime)
		{
			mTime = aTime;
			mPosition = aPosition;
			mRotation = aRotation;
			mSteerAngle = aSteerAngle;
		}
		public Vector3		mPosition;
		public Quaternion	mRotation;
		public float		mSteerAngle;
		public float		mTime;
	}



	public class RecordData
	{
		public RecordData()
		{
			// Created here so that new data starts with an empty, non-null list.
			RecordList = new List<RecordElement>();
		}

		//Data
		public List<RecordElement> RecordList;

		//Metadata
		public bool 			mBoolMetaData0;
		public float 			mFloatMetaData0;
		public int				mIntMetaData0;
		public string			mStringMetaData0;
		
		public bool 			mBoolMetaData1;
		public float 			mFloatMetaData1;
		public int				mIntMetaData1;
		public string			mStringMetaData1;
		
		public bool 			mBoolMetaData2;
		public float 			mFloatMetaData2;
		public int				mIntMetaData2;
		public string			mStringMetaData2;
		
		//MetaData object information
		public string			mObjectName;
		
		//File Name to save
		public string			mFileName;
		
		public RecordRaceMode	mRaceMode;
	}
}
