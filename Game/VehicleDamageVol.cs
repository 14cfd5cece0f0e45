/*
 * Crushes live characters near a moving vehicle. Each damage volume attaches to the Vehicle found
 * under its parent and registers with it through AddDamageVol. Every frame in which the vehicle's
 * root rigidbody is non-kinematic and fast enough, it queries nearby character-layer objects. Each
 * one goes through CrushCharacter, and kills are counted in a fresh VehicleDamageData record.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class VehicleDamageData {
	public Rigidbody rb;
	public int killCount;
}

[Serializable]
public class VehicleDamageVol : MonoBehaviour {
	public Vehicle vehicle;
	public float radius = 2.4f;
	private Rigidbody vehicleRB;
	private Transform trans;

	public void  Start (){
		trans = transform;

		if(vehicle == null && transform.parent){
			vehicle = (Vehicle)transform.parent.gameObject.GetComponentInChildren(typeof(Vehicle));
			if(vehicle) vehicle.AddDamageVol(this);
		}
		// Without a vehicle this component removes itself at the end of the frame.
		if(vehicle == null) Destroy(this);	
	}

	public void  Update (){
		if(vehicle == null) return;
		// The root rigidbody is looked up lazily and kept once found.
		if(vehicleRB == null) vehicleRB = vehicle._root.rigidbody;
		if(vehicleRB != null && !vehicleRB.isKinematic){
			// The threshold is static and shared by every volume: at the default 1.0, a speed of
			// 0.8 skips the frame, while exactly 1.0 proceeds.
			if(vehicleRB.velocity.magnitude < vehicleDamageMinVel) return;		
			VehicleDamageData vdd = new VehicleDamageData();
			vdd.rb = vehicleRB;
			vdd.killCount = 0;		
			Util.ForAllColObjNearby(trans.position.x, radius, ColSphereMgr.ColLayer.CHAR_LAYER, new Util.ColObjCallback(this.CrushCharacter), vdd);
		}
	}

	[NonSerialized]
	public static float vehicleDamageMinVel = 1.0f;

	public bool CrushCharacter (ColObject colObj, object obj){
		Character c = (object)colObj as Character;
		if(c && c.IsAlive()){
			VehicleDamageData vdd = obj as VehicleDamageData;
			if(!RuntimeServices.EqualityOperator(vdd, null)){
				Viking viking = (object)c as Viking;
				if(viking != null){
					viking.Crush(null, vdd.rb.velocity, false);
				}else{
					VikingCatapult catapult = (object)c as VikingCatapult;
					if(catapult != null){
						catapult.Crush(null, vdd.rb.velocity, false);
					}else{
						c.Crush(null, vdd.rb.velocity);
					}
				}
				// A kill is counted only when this crush left the character dead, because
				// characters already dead were filtered out above.
				if(!c.IsAlive()){
					SceneDefs.instance.AddTransientStat(Profile.TransientStat.KILL_COUNT, 1);
					vdd.killCount++;
				}
			}
		}
		// Returns false in every case.
		return false;
	}
}
