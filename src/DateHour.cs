/*
 * Shows a night overlay sprite between startNight and endNight, reading the clock every frame and
 * fading the overlay across the boundary hours.
 */
using System;
using UnityEngine;

public class DateHour : MonoBehaviour {
	[SerializeField]
	private int startNight;
	[SerializeField]
	private int endNight;

	private SpriteRenderer backNight;
	private DateTime timeDateNow;
	private Color alpha;
	private float valueTime;

	void Start () {
		backNight = GetComponent<SpriteRenderer>();
		alpha = backNight.color;
		valueTime = timeDateNow.Minute/0.6f;
		backNight.color = alpha;
	}
	
	void Update () {
		timeDateNow = System.DateTime.Now;
		DayNight();
	}
	
	public void DayNight(){
		
		// The range wraps past midnight; with 20 and 6, hours 20 to 23 and 0 to 6 count as night.
		if(timeDateNow.Hour >= startNight|| timeDateNow.Hour<=endNight){
			backNight.enabled = true;
			if(timeDateNow.Hour >=startNight && timeDateNow.Hour<=startNight+1){
				// Alpha follows the minute: minute 30 gives 30 × 0.016 = 0.48.
				valueTime = timeDateNow.Minute*0.016f;
				alpha.a = valueTime;
				backNight.color = alpha;
			}
			if(timeDateNow.Hour <=endNight && timeDateNow.Hour>=endNight-1){
				// Reverse ramp: minute 15 gives 45 × 0.016 = 0.72.
				valueTime = (60-timeDateNow.Minute)*0.016f;
				alpha.a = valueTime;
				backNight.color = alpha;
			}
		}else{
			backNight.enabled =false;
		}
	}
	
}
