/*
 * Plain holder for an album's name, URL and image URL, all empty by default.
 */
using UnityEngine;

namespace Assets.MIO.Scripts.Model
{
    public class AlbumDiscogs
    {
        public string nome = string.Empty, url = string.Empty, urlImg = string.Empty;
    }
}
