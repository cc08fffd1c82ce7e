// Stand-in for 2D Toolkit's sprites (tk2dBaseSprite, tk2dSprite, collections, tk2dSpriteFromTexture, tk2dSpriteAnimator): sprite state kept, names looked up in the collection.
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class tk2dSpriteDefinition
{
    public string name;
    // Centre and size of the source image in pixels; the art is absent, so a blank 100x100 placeholder.
    public Vector3[] untrimmedBoundsData = { Vector3.zero, new Vector3(100f, 100f, 0f) };
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
    public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];
    [System.NonSerialized] tk2dSpriteDefinition[] indexed;
    Dictionary<string, int> byName;

    public int GetSpriteIdByName(string name)
    {
        if (indexed != spriteDefinitions)
        {
            indexed = spriteDefinitions;
            byName = new Dictionary<string, int>();
            for (int i = spriteDefinitions.Length - 1; i >= 0; i--)
                if (spriteDefinitions[i] != null) byName[spriteDefinitions[i].name] = i;
        }
        int id;
        return name != null && byName.TryGetValue(name, out id) ? id : -1;
    }

    internal bool IsValidSpriteId(int id) => id >= 0 && id < spriteDefinitions.Length;
}

public abstract class tk2dBaseSprite : MonoBehaviour, tk2dRuntime.ISpriteCollectionForceBuild
{
    public bool UsesSpriteCollection(tk2dSpriteCollectionData spriteCollection) => collection == spriteCollection;
    /// <summary>
    /// Empty here, so this stub draws nothing; 2D Toolkit's ForceBuild rebuilds the sprite's mesh.
    /// </summary>
    public void ForceBuild() { }
    tk2dSpriteCollectionData collection;
    int _spriteId;
    Color _color = Color.white;
    Vector3 _scale = Vector3.one;

    public tk2dSpriteCollectionData Collection { get => collection; set => collection = value; }
    public int spriteId { get => _spriteId; set => SetSprite(value); }
    /// <summary>
    /// Colour and scale are only stored here; in 2D Toolkit, setting them also updates the sprite's
    /// mesh.
    /// </summary>
    public Color color { get => _color; set => _color = value; }
    public Vector3 scale { get => _scale; set => _scale = value; }

    public tk2dSpriteDefinition CurrentSprite =>
        collection != null && collection.IsValidSpriteId(_spriteId) ? collection.spriteDefinitions[_spriteId] : null;

    public int GetSpriteIdByName(string name) => collection != null ? collection.GetSpriteIdByName(name) : -1;

    public bool SetSprite(string spriteName)
    {
        int id = GetSpriteIdByName(spriteName);
        if (id < 0)
        {
            Debug.LogError("SetSprite - Sprite not found in collection: " + spriteName);
            return false;
        }
        _spriteId = id;
        return true;
    }

    public void SetSprite(int newSpriteId)
    {
        if (collection != null && !collection.IsValidSpriteId(newSpriteId))
        {
            Debug.LogError("SetSprite - Sprite id out of range: " + newSpriteId);
            return;
        }
        _spriteId = newSpriteId;
    }

    public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
    {
        collection = newCollection;
        SetSprite(newSpriteId);
    }
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSpriteFromTexture : MonoBehaviour
{
    public Texture texture;

    // Builds a one-sprite collection from the texture and shows it on this object's sprite.
    public void ForceBuild()
    {
        var sprite = GetComponent<tk2dBaseSprite>();
        if (sprite == null) sprite = gameObject.AddComponent<tk2dSprite>();
        if (texture == null) { sprite.Collection = null; return; }
        var data = new GameObject(texture.name + " collection").AddComponent<tk2dSpriteCollectionData>();
        data.transform.parent = transform;
        data.spriteDefinitions = new[] { new tk2dSpriteDefinition { name = texture.name } };
        sprite.SetSprite(data, 0);
    }
}

public class tk2dSpriteAnimator : MonoBehaviour
{
    public virtual void LateUpdate()
    {
        UpdateAnimation(Time.deltaTime);
    }

    // Advances the playing clip; the project never starts a clip, so there is nothing to advance.
    public void UpdateAnimation(float deltaTime) { }
}
