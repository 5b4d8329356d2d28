/*
 * A floating creature that drifts in a random horizontal direction while bobbing, and bounces off
 * whatever it hits. When IsEatenByDragon reports true, it passes its param's health and stamina
 * values to DragonStatus. It removes itself once it is far from both its spawn area and the
 * player. Movement runs in FixedUpdate through the Rigidbody, and the checks run in Update.
 */
using UnityEngine;

namespace BRIMELIN {

public class Watabou : FieldAnimalBase
{
	WatabouParam animalParam = null;

	[SerializeField] GameObject effectItemErase;

	[SerializeField] private float destroyDistance = 10;

	private Rigidbody rigidBody;

	private Vector3 moveFwd = Vector3.forward;
	private float degree = 0.0f;
	[SerializeField] private float upDownInterval = 4.0f;
	[SerializeField] private float upDownRange = 0.5f;

	protected override void Start()
	{
		base.Start();

		animalParam = (WatabouParam)param;
		animator = GetComponent<Animator>();
		SetUpAnimator();

		rigidBody = GetComponent<Rigidbody>();

		// ランダムな方向に移動する.
		do {
			// The draw is repeated until the vector is at least 0.05 long, so normalizing it later
			// gives a usable direction.
			moveFwd = new Vector3( Random.Range(-1.0f,1.0f), 0.0f, Random.Range(-1.0f,1.0f) );
		}
		while ( Vector3.Distance(Vector3.zero, moveFwd) < 0.05f );
		degree = Random.Range(0.0f, 180.0f);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		DecrementActiveCount();
	}

	private void Update()
    {
		// スポーン地点を離れており、かつプレイヤーが一定距離以上離れていたら自身を消滅させる.
		if ( IsLeaveArea() && CalcPlayerDistance() >= destroyDistance) {
			Destroy( gameObject );
			return;
		}
		
		// プレイヤーとの距離チェック.
		CheckDistanceToPlayer();        
    }

	private void FixedUpdate()
	{
		// 上下処理.
		degree += (360.0f*Time.deltaTime)/upDownInterval;
		// The phase moves 360/upDownInterval degrees per second, so one bob cycle lasts
		// upDownInterval seconds. Its sine scales the vertical speed, not the height, and inside
		// FixedUpdate Time.deltaTime is the fixed step.
		degree %= 360.0f;
		var upDownValue = Mathf.Sin( degree*Mathf.Deg2Rad );
		
		// 前進をしつつ上下する.
		var pos = transform.position;
		pos += moveFwd.normalized*animalParam.Speed*Time.deltaTime;
		pos.y += (upDownValue*upDownRange) * Time.deltaTime;

		rigidBody.MovePosition( pos );
	}

	private void CheckDistanceToPlayer()
	{
        //ドラゴンに食べられるか
        if( IsEatenByDragon(animalParam.DragonEatDistance) ){
			var addHealthValue = animalParam.AddHealthValue;
			var addStaminaValue = animalParam.AddStaminaValue;

			SingletonMonoBehaviour<DragonStatus>.Instance.DecHealth( -addHealthValue );
			SingletonMonoBehaviour<DragonStatus>.Instance.DecStamina( -addStaminaValue );
			Instantiate( effectItemErase, this.transform.position, this.transform.rotation );
			Destroy( gameObject );
		}
	}

	//移動先を反射させる
	private void OnCollisionEnter(Collision other)
	{
		var contact = other.contacts[0];
		// Only the first contact normal is used. A sloped normal can give moveFwd a vertical part.
		moveFwd = Vector3.Reflect(moveFwd, contact.normal);
	}

	/// <summary>
	/// スポーン元エリアを離れているか.
	/// </summary>
	private bool IsLeaveArea()
	{
		// With no spawn area this is always false, so Update never removes the creature for
		// distance.
		if ( spawnedArea == null ) {
			return false;
		}
		var origin = spawnedArea.transform.position;
		var distance = Vector3.Distance( origin, transform.position );
		return distance >= destroyDistance;
	}
}

} // BRIMELIN
