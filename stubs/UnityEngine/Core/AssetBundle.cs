// Stand-in for Unity's UnityEngine.AssetBundle: a bundle file here is a text file that lists the scene paths it holds, one a line.
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        string[] m_ScenePaths;

        // Reads the bundle over the next frame; a missing file gives a null assetBundle, as in Unity.
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var request = new AssetBundleCreateRequest();
            EngineLoop.After(0f, () =>
            {
                if (File.Exists(path))
                {
                    request.assetBundle = new AssetBundle { name = Path.GetFileName(path) };
                    request.assetBundle.m_ScenePaths = File.ReadAllLines(path).Where(l => l.Trim().Length > 0).ToArray();
                }
                else Debug.LogError("Unable to open archive file: " + path);
                request.Complete();
            });
            return request;
        }

        public string[] GetAllScenePaths() { return (string[])m_ScenePaths.Clone(); }
        public void Unload(bool unloadAllLoadedObjects) { Destroy(this); }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }
}
