/*
 * On Start, creates a cancellation token source and stores its token before calling Initial.
 */
using System.Threading;
using SQLite4Unity3d;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CategoryUIManage : MonoBehaviour
{
	private void Start()
	{
		this.cts = new CancellationTokenSource();
		this.ct = this.cts.Token;
		this.Initial();
	}

	public void Initial()
	{
	}

	private void Update()
	{
	}

	public GameObject CategoryItemPrefab;

	private CancellationToken ct;

	private CancellationTokenSource cts;
}
