using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;

public class ObjectPoolClient : NetworkBehaviour
{
	public static ObjectPoolClient instance;
	//The list of prafabs we can create
	public GameObject[] objectPrefabs;
	//A two dimensional List, an array of Lists of GameObjects
	public List<GameObject>[] pooledObjects;
	//The amount of objects of each type to buffer
	public int[] amountToBuffer;
	public int defaultBufferAmount = 3;
	//A gameobject to act as the parent to the pooled objects
	protected GameObject containerObject;
	
	public override void OnStartLocalPlayer()
	{
        if (!isLocalPlayer)
            return;

        instance = this;
    }

	void Start ()
    {
        if (!isLocalPlayer)
            return;

        containerObject = new GameObject("ObjectPool");
		
		// One list per prefab, at the same index as objectPrefabs.
		pooledObjects = new List<GameObject>[objectPrefabs.Length];
		
		int i = 0;
		foreach(GameObject objectPrefab in objectPrefabs)
		{
			pooledObjects[i] = new List<GameObject>();
			
			int bufferAmount;

            // amountToBuffer may be shorter than objectPrefabs, and the rest get
            // defaultBufferAmount. With three prefabs and amountToBuffer {5}, the buffers are 5, 3
            // and 3.
            if (i < amountToBuffer.Length)
                bufferAmount = amountToBuffer[i];
            else
                bufferAmount = defaultBufferAmount;
			
			for(int n = 0; n < bufferAmount; n++)
			{
				GameObject newObj = Instantiate(objectPrefab);
				// The name must equal the prefab's, because PoolObject finds the right list by
				// name. Instantiate alone would add "(Clone)".
				newObj.name = objectPrefab.name;
				PoolObject (newObj);
			}
			
			i++;
		}
	}

	/// <summary>
	/// Returns the oldest pooled object of the named prefab, activated and unparented. With an
	/// empty pool, a new copy is made unless onlyPooled is set. Unknown names give null.
	/// </summary>
	public GameObject GetObjectForType(string objectType, bool onlyPooled)
	{
        if (!isLocalPlayer)
            return null;

		for(int i = 0; i < objectPrefabs.Length; i++)
		{
			GameObject prefab = objectPrefabs[i];
			
			if(prefab.name == objectType)
			{
				if(pooledObjects[i].Count > 0)
				{
					GameObject pooledObject = pooledObjects[i][0];
					pooledObjects[i].RemoveAt(0);
					pooledObject.transform.parent = null;
					pooledObject.SetActive(true);
					
					return pooledObject;
				}
				else if(!onlyPooled)
				{
					// Named as in Start, so PoolObject can take the copy back.
					GameObject newObj = Instantiate(objectPrefabs[i]);
					newObj.name = objectPrefabs[i].name;
					return newObj;
				}
				break;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Objects whose name matches no prefab are left untouched and stay active.
	/// </summary>
	public void PoolObject(GameObject obj)
	{
        if (!isLocalPlayer)
            return;

        for (int i = 0; i < objectPrefabs.Length; i++)
		{
			if(objectPrefabs[i].name == obj.name)
			{
				obj.SetActive(false);
				obj.transform.parent = containerObject.transform;
				pooledObjects[i].Add(obj);
				
				return;
			}
		}
	}
}
