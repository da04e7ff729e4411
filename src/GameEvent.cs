using System.Collections.Generic;
using UnityEngine;

public class GameEvent : MonoBehaviour
{
	// 이벤트 발생 시점
	public enum EventTypes
	{
		NONE,
		ON_SETUP,						// 전투 시작 시 발동 - 다른 캐릭터의 전투에 개입함
		ON_ATTACK,						// 해당 캐릭터가 공격할 때 발동 - 다른 캐릭터의 전투에 개입함
		ON_CASTING_SPELL,				// 해당 캐릭터가 스킬을 사용할 때 발동 - 해당 캐릭터의 전투에 개입함
		ON_BEING_ATTACKED,				// 해당 캐릭터가 공격 당할 때 발동 - 다른 캐릭터의 전투에 개입함.
		ON_TAKING_DAMAGE,				// 해당 캐릭터가 데미지를 입을 때 발동 - 해당 캐릭터의 전투에 개입함.
		IN_BEGINNING_OF_TURN,			// 해당 캐릭터가 턴을 시작할 때 발동 - 왠만한 상황에 개입함.
		IN_ENDING_OF_TURN,				// 해당 캐릭터가 턴을 종료할 때 발동 - 왠만한 상황에 개입함.
		ON_UPGRADE						// 해당 캐릭터의 장비가 강화될 때 발동
	}

	// 전투 상황에 필요한 데이터들
	public class EventData
	{
		private Character attacker;
		private Character attackTarget;
		private bool isAvoidingDamage;
		private int currentDamage;						// 현재 데미지
		private bool isCounteringAttack;				// 방어 중 공격 받을 시 반사 스킬 사용
		private bool isCriticalHit;
		private float damageMultiplier;
		/// <summary>
		/// Each rate is applied multiplicatively: a damage of 100 with rates 0.2 and 0.5 gives 100
		/// × 0.8 × 0.5 = 40.
		/// </summary>
		private List<float> damageReductionRateList;	// 데미지 감소율. 데미지를 입을 시 곱연산한다. 이벤트가 정의되기 전 계산해주어야 한다.

		public EventData()
		{
			attacker = null;
			isAvoidingDamage = false;
			currentDamage = 0;
			isCounteringAttack = false;
			damageMultiplier = 1.0f;
			damageReductionRateList = new List<float>();
		}

		/// <summary>
		/// 공격자 정보 저장 및 반환
		/// </summary>
		public void SetAttacker( Character attacker )
		{
			this.attacker = attacker;
		}

		public Character GetAttacker()
		{
			return attacker;
		}

		/// <summary>
		/// 피격자 정보 저장 및 반환
		/// </summary>
		public void SetAttackTarget( Character attackTarget )
		{
			this.attackTarget = attackTarget;
		}

		public Character GetAttackTarget()
		{
			return attackTarget;
		}

		/// <summary>
		/// 디펜스 시 데미지 회피 정보 저장 및 반환
		/// </summary>
		public void SetIsAvoidingDamage( bool isAvoidingDamage )
		{
			this.isAvoidingDamage = isAvoidingDamage;
		}

		public bool GetIsAvoidingDamage()
		{
			return isAvoidingDamage;
		}

		/// <summary>
		/// 현재 계산된 공격의 데미지 저장 및 반환
		/// </summary>
		public void SetCurrentDamage( int currentDamage )
		{
			this.currentDamage = currentDamage;
		}

		public int GetCurrentDamage()
		{
			return currentDamage;
		}

		/// <summary>
		/// 디펜스 시 공격 반사 정보 저장 및 반환
		/// </summary>
		public void SetIsCounteringAttack( bool isCounteringAttack)
		{
			this.isCounteringAttack = isCounteringAttack;
		}

		public bool GetIsCounteringAttack()
		{
			return isCounteringAttack;
		}

		/// <summary>
		/// 공격 시 크리티컬 정보 저장 및 반환
		/// </summary>
		public void SetIsCriticalHit(bool isCriticalHit)
		{
			this.isCriticalHit = isCriticalHit;
		}

		public bool GetIsCriticalHit()
		{
			return isCriticalHit;
		}

		/// <summary>
		/// 현재 계산된 공격의 데미지 배율 수치 저장 및 반환
		/// </summary>
		public void SetDamageMultiplier( float damageMultiplier )
		{
			this.damageMultiplier = damageMultiplier;
		}

		public float GetDamageMultiplier()
		{
			return damageMultiplier;
		}

		/// <summary>
		/// 데미지 감소율 리스트에 감소율 하나 추가
		/// </summary>
		public void AddDamageReductionRate( float damageReductionRate )
		{
			damageReductionRateList.Add( damageReductionRate );
		}

		/// <summary>
		/// 데미지 감소율 리스트 클리어
		/// </summary>
		public void ClearDamageReductionRateList()
		{
			damageReductionRateList.Clear();
		}

		/// <summary>
		/// 데미지 감소율 리스트 반환
		/// </summary>
		public List<float> GetDamageReductionRateList()
		{
			return damageReductionRateList;
		}

		/// <summary>
		/// The result is not rounded and can be negative when a rate is above 1.
		/// </summary>
		public float GetDamageAfterReduction( int damage )
		{
			float resultDamage = damage;
			foreach ( float damageReductionRate in damageReductionRateList )
			{
				resultDamage *= ( 1.0f - damageReductionRate );
			}
			return resultDamage;
		}

	}

	/// <summary>
	/// 일러스트 등 타이밍이 없는 이벤트는 항상 itemslot에서 체크해 넘겨준 player를 대상으로 한다.
	/// 
	/// Player 우선순위.
	/// 
	///         이벤트 발신자
	///             -> 자신(본인의 장비)
	///             -> 다른 캐릭터 (적군>>아군)
	///             
	/// 
	/// 무조건 attacker와, defender의 두 명 이벤트가 모두 사전에 정의되어 있어야 함.
	/// 
	/// 자신의 턴, 전투 시작시에는 자신 밖에 없지만 공격, 스킬 발동, 피격 등은
	/// 이벤트 소유자(상대 측 플레이어)와 이벤트 수령자(자신 측 플레이어 수)만큼 플레이어가 생김.
	/// 
	/// 공격 선언 유닛과 공격당하는 유닛만 전투 이벤트에 개입.
	///
	/// Tag는 각자가 발동 주체인 이벤트에서 "상대에 대한 플레이어 타입"을 가진다.
	/// "상대에 대한 플레이어 타입"은 상대에 대한 입장을 의미한다.
	/// "상대에 대한 플레이어 타입"이 아군이라면 상대로부터 주목받지 않고 관심 없음을 말한다.
	/// 
	/// 상대가 나에게 개입할 수 있는가를 판단하기 위해서는 자신을 주목하고 있는 상대의 플레이어 타입을 파악해서
	/// (자신의 플레이어 타입이 아니라) 관계를 비교해야 한다.
	/// </summary
	/// 

	// 이벤트 시점이 있는 이벤트 리스트
	public static bool IsAllTimeEvent( EventTypes eventType )
	{
		// ON_CASTING_SPELL and ON_TAKING_DAMAGE are not in this set.
		return ( eventType == EventTypes.ON_SETUP ||
				eventType == EventTypes.ON_ATTACK ||
				eventType == EventTypes.ON_BEING_ATTACKED ||
				eventType == EventTypes.IN_BEGINNING_OF_TURN ||
				eventType == EventTypes.IN_ENDING_OF_TURN ||
				eventType == EventTypes.ON_UPGRADE
			);
	}
}
