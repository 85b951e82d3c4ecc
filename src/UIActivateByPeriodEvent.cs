using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 컴포넌트를 붙인 오브젝트 이하에 있는 모든 오브젝트들을 끄거나 키는 기능입니다.
/// </summary>
public class UIActivateByPeriodEvent : MonoBehaviour
{
	public PeriodEvent periodEvent;

	void Start()
    {
		// Active only while the current period event matches; children are toggled too so they
		// follow the same state.
		bool bActivate = UIManager.GetCurrentPeriodEvent() == periodEvent;

		gameObject.SetActive(bActivate);

		for (int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).gameObject.SetActive(bActivate);
		}
	}
}
