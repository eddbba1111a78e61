/*
 * Plain holder for an artist's name, URL and image URL, all null by default.
 */
using UnityEngine;

namespace Assets.MIO.Scripts.Model
{
    public class ArtistaDiscogs
    {
        public string nome, url, urlImg;
    }
}
