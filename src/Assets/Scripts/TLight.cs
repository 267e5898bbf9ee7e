/*
 * Drives one Unity Light component as a point, directional, spot or ambient light, mirroring the
 * chosen type, color and position into m_lightData. Each setup method sets the Unity light type,
 * then applies position, rotation, color, range, spot angle and intensity through private setters
 * that clamp values to the limits held in the fields. Switch later reads m_lightData to decide
 * whether to toggle the component or the scene's ambient color.
 */
using UnityEngine;

public class TLight : MonoBehaviour
{
	LightData	m_lightData;
	
	float			LIGHT_INTENSITY_MAX = 8.0f;			// ライトの最大値の引き上げ
	float			LIGHT_INTENSITY_MIN = 0;
	float			LIGHT_SPOTANGLE_MAX = 179.0f;
	float			LIGHT_SPOTANGLE_MIN = 1.0f;
	float			LIGHT_RANGE_MAX     = 9999999;		// ライトの最大値の引き上げ
	float			LIGHT_RANGE_MIN = 0;

	// Use this for initialization
	public void initialize(string tname)
	{
		GetComponent<Light>().intensity = 1;
		GetComponent<Light>().enabled = true;
		gameObject.name = tname;
	}
	
	public void Point(Color rgb, Vector3 position, float constant, float linear, float quadratic, float intensity, float range){
		GetComponent<Light>().type = LightType.Point;
		m_lightData.lightType = LIGHT_TYPE.Point;
		
		SetPosition(position);
		SetColor(rgb);
		SetAttenuation(constant, linear, quadratic);
		SetRange(range);
		SetIntensity(intensity);
	}
	
	public void Flat(Color rgb, Vector3 position, Vector3 rotation, float intensity){			//平行光
		GetComponent<Light>().type = LightType.Directional;
		m_lightData.lightType = LIGHT_TYPE.Flat;
		
		SetPosition(position);
		SetRotation(rotation);
		SetColor(rgb);
		SetIntensity(intensity);
	}
	
	public void Spot(Color rgb, Vector3 position, Vector3 rotation, float constant, float linear, float quadratic, float intensity, float spotangle){
		GetComponent<Light>().type = LightType.Spot;
		m_lightData.lightType = LIGHT_TYPE.Spot;
		
		SetPosition(position);
		SetRotation(rotation);
		SetColor(rgb);
		SetAttenuation(constant, linear, quadratic);
		SetSpotAngle(spotangle);
		SetIntensity(intensity);
	}
	
	/// <summary>
	/// Ambient light has no component of its own: the component is disabled and the color goes to
	/// RenderSettings, so Switch can restore it from m_lightData.color.
	/// </summary>
	public void Ambient(Color rgb){
		m_lightData.lightType = LIGHT_TYPE.Ambient;
		m_lightData.color = rgb;
		GetComponent<Light>().enabled = false;
		RenderSettings.ambientLight = rgb;
	}
	
	public void Switch(bool onoff){
		if (m_lightData.lightType != LIGHT_TYPE.Ambient){
			GetComponent<Light>().enabled = onoff;
		}else if (onoff){
			RenderSettings.ambientLight = m_lightData.color;
		}else{
			RenderSettings.ambientLight = Color.black;
		}
	}

	void	SetPosition(Vector3 position){
		m_lightData.position = position;
		transform.position = position;
	}
	
	void	SetRotation(Vector3 rotation){
		// The vector is taken as the forward direction, not as Euler angles.
		transform.rotation = Quaternion.LookRotation(rotation);
	}
	
	void	SetColor(Color rgb){
		m_lightData.color = rgb;
		GetComponent<Light>().color = rgb;
	}
	
	void	SetAttenuation(float constant, float linear, float quadratic){
	}
	
	void	SetIntensity(float v){				//clamp処理
		
		// For example, 10 becomes 8 and -1 becomes 0 before reaching the component.
		if(v > LIGHT_INTENSITY_MAX) { v = LIGHT_INTENSITY_MAX; }
		
		if(v<LIGHT_INTENSITY_MIN){ 
			v = LIGHT_INTENSITY_MIN; 
		}
		GetComponent<Light>().intensity = v;
	}
	
	void	SetRange(float v){					//clamp処理
		
		if(v > LIGHT_RANGE_MAX) { v = LIGHT_RANGE_MAX; }
		
		if(v < LIGHT_RANGE_MIN)
		{  
			v = LIGHT_RANGE_MIN; 
		}
		GetComponent<Light>().range = v;
	}
	
	void	SetSpotAngle(float v){				//clamp処理
		
		// Keeps the cone between 1 and 179 degrees, so 200 is stored as 179 and 0 as 1.
		if(v > LIGHT_SPOTANGLE_MAX) { v = LIGHT_SPOTANGLE_MAX; }
		
		if(v < LIGHT_SPOTANGLE_MIN)
		{  
			v = LIGHT_SPOTANGLE_MIN; 
		}
		GetComponent<Light>().spotAngle = v;
	}	
}
