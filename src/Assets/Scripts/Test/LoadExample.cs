/*
 * Exercises the resource manager as a coroutine: it initializes ResUpdate and then ResMgr, and
 * loads one prefab synchronously and one asynchronously. After two-second pauses it returns the
 * async object to the pool and releases it.
 */
using System.Collections;
using PelbeRio;
using UnityEngine;

public class LoadExample : MonoBehaviour
{
    public IEnumerator Start()
    {
        yield return Load();
    }

    private IEnumerator Load()
    {
        yield return StartCoroutine(BMonoSingleton<ResUpdate>.I.Init());
        yield return StartCoroutine(BMonoSingleton<ResMgr>.I.Init());

        var path = "Player/Sphere2";
        var sphere = BMonoSingleton<ResMgr>.I.LoadGoSync(path);
        sphere.transform.position = Vector3.zero;

        path = "Player/Capsule1";
        GameObject capsule = null;
        yield return StartCoroutine(BMonoSingleton<ResMgr>.I.LoadGoAsync(path, (obj) =>
        {
            // A null result leaves capsule null, which skips the pool recovery below.
            if (obj == null)
            {
                return;
            }

            capsule = obj;
            capsule.transform.position = new Vector3(1f, 1f, 2f);
        }));
        yield return new WaitForSeconds(2);
        //测试返回对象池
        if (capsule != null)
        {
            BMonoSingleton<ResMgr>.I.RecoveryToPool(capsule);
        }
        capsule = null;
        yield return new WaitForSeconds(2);
        // path was reassigned above, so this releases "Player/Capsule1", not the sphere.
        BMonoSingleton<ResMgr>.I.Release(path);
    }

    void Update()
    {

    }
}
