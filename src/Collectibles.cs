/*
 * Numbers the level's collectable medium gems and hands the shared fireworks object to every big
 * gem. Ids follow the order FindObjectsOfType returns, starting at 0, and only three slots exist
 * in mediumGems.
 */
using UnityEngine;

public class Collectibles : MonoBehaviour
{
    public Gem[] mediumGems = new Gem[3];
    public GameObject fireworks;

    private void Awake()
    {
        Gem[] _gems = FindObjectsOfType<Gem>();
        int _i = 0;

        foreach (Gem _gem in _gems)
        {
            if (_gem.type == Gem.Type.MEDIUM)
            {
                if (_gem.isDecorative == false)
                {
                    mediumGems[_i] = _gem;
                    _gem.id = _i;
                    _i++;
                }
            }

            if (_gem.type == Gem.Type.BIG)
            {
                _gem.fireworks = fireworks;
            }
        }
    }
}
