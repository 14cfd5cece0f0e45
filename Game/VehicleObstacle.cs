using System;
using UnityEngine;

[Serializable]
public class VehicleObstacle : Obstacle
{
	public Vehicle vehicle;
	
	public VehicleObstacle ()
	{

	}
	
	/// <summary>
	/// This is left empty on purpose because the vehicle handles added Vikings.
	/// </summary>
	public override void OnAddViking (Viking viking)
	{
		// will be taken care by vehicle class
	}
}
