/*
 * A process-wide cache that maps texture names to FairyGUI textures.
 */
using System.Collections.Generic;
using PelbeRio;
using FairyGUI;

class NTexturePool : BSingleton<NTexturePool>
{
    private Dictionary<string, NTexture> _pool;

    protected override void Init()
    {
        if (_pool == null)
        {
            _pool = new Dictionary<string, NTexture>();
        }
    }

    public void AddToPool(string name, NTexture texture)
    {
        // The first texture stored under a name wins; later adds with that name are ignored rather
        // than replacing it or throwing.
        if (!_pool.ContainsKey(name))
        {
            _pool.Add(name, texture);
        }
    }

    public NTexture GetTexture(string name)
    {
        NTexture texture;
        // An unknown name leaves texture at its default, so the caller gets null.
        _pool.TryGetValue(name, out texture);
        return texture;
    }
}
