/*
 * Per-content-type object pool looked up through a static dictionary; Start pre-creates
 * InitialCount inactive children, Take hands one out or instantiates a fresh one when empty, and
 * Add queues an object back under the pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ObjectsPool : MonoBehaviour
{
	private void Start()
	{
		// Registers by content type; a pool made when its scene loads again replaces the destroyed one.
		ObjectsPool.Instance[this.PoolContentType] = this;
		for (int i = 0; i < this.InitialCount; i++)
		{
			GameObject obj = UnityEngine.Object.Instantiate<GameObject>(this.Prefab);
			obj.transform.SetParent(base.transform);
			obj.SetActive(false);
			this.Pool.Enqueue(obj);
		}
	}

	public GameObject Take()
	{
		if (this.Pool.Count > 0)
		{
			// Taken objects are not activated or reparented here.
			return this.Pool.Dequeue();
		}
		return UnityEngine.Object.Instantiate<GameObject>(this.Prefab);
	}

	public void Add(GameObject obj)
	{
		this.Pool.Enqueue(obj);
		obj.transform.SetParent(base.transform, false);
	}

	public static Dictionary<ObjectsPoolContentTypeEnum, ObjectsPool> Instance = new Dictionary<ObjectsPoolContentTypeEnum, ObjectsPool>();

	public ObjectsPoolContentTypeEnum PoolContentType;

	public GameObject Prefab;

	public int InitialCount = 100;

	private Queue<GameObject> Pool = new Queue<GameObject>();
}
