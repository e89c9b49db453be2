/*
 * One timed recording, holding its start time and its length in seconds. The cellInfo link to its
 * table row is left out of both serializers.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class CellData : ProfileSection
{
    public DateTime startTime;
    public float elapsedTime;
    
    [NonSerialized]
    [XmlIgnore]
    public CellInfo cellInfo;
    
	public CellData () {}

	public CellData(DateTime _startTime, float elapsedTime) {
		startTime = _startTime;
        this.elapsedTime = elapsedTime;
    }
	
	public override void SaveLoadValues() {
        this.UpdateValue<DateTime>(ref startTime);
        this.UpdateValue<float>(ref elapsedTime);
	}
}
