/*
 * Represents a playlist's header fields and its songs, together with their text form. serializza
 * joins the header with "|*|", while salvaCanzoni writes the songs, joined with "|s|", to
 * PlayerPrefs under the guid. deserializza parses a header and then loads the songs from that guid
 * key, so the header and the songs are linked only by guid.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.MIO.Scripts.Model
{
    public class PlaylistYt
    {
        private const string DEL = "|*|";

        private const string DELCANZONE = "|s|";

        public string guid, nome, proprietario;

        public bool intro = false;

        public int id;

        public bool pubblica = true;

        public float tempoIntro = 0f;

        public List<ResultYt> listacanzoni = new List<ResultYt>();

        public void init(string nome)
        {
            this.nome = nome;
            // A new random guid becomes both the identity and the PlayerPrefs key of the song
            // list.
            this.guid = System.Guid.NewGuid() + string.Empty;
        }

        public void deserializza(string f)
        {
            string[] dati = f.Split(new string[] { DEL }, StringSplitOptions.None);
            this.nome = dati[0];
            this.guid = dati[1];
            // Accepts headers holding only name and guid; intro, tempoIntro and id are read only
            // when more pieces exist, and a TryParse failure leaves false or 0.
            if (dati.Length > 2)
            {
                bool.TryParse(dati[2], out this.intro);
                float.TryParse(dati[3], out this.tempoIntro);
                if (dati.Length > 4)
                {
                    int.TryParse(dati[4], out this.id);
                }
            }
            // A missing key returns an empty string, which gives no songs.
            string cnz = PlayerPrefs.GetString(this.guid);
            this.riempiCanzoni(cnz);
        }

        public int contaCanzoni(string canzoni)
        {
            string[] cnz = canzoni.Split(new string[] { DELCANZONE }, StringSplitOptions.RemoveEmptyEntries);
            return cnz.Length;
        }

        /// <summary>
        /// Appends to the existing list without clearing it and skips entries that ResultYt
        /// rejects. It returns true when the list is non-empty afterwards, including songs that
        /// were already present.
        /// </summary>
        public bool riempiCanzoni(string canzoni)
        {
            string[] cnz = canzoni.Split(new string[] { DELCANZONE }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string cnz2 in cnz)
            {
                ResultYt ryt = new ResultYt();
                if (ryt.deserializza(cnz2))
                {
                    this.listacanzoni.Add(ryt);
                }
            }
            if (this.listacanzoni.Count > 0)
            {
                return true;
            }

            return false;
        }

        public string serializza()
        {
            // pubblica and proprietario are not part of this text, so they are not restored by
            // deserializza.
            return this.nome + DEL + this.guid + DEL + this.intro + DEL + this.tempoIntro + DEL + this.id;
        }

        public void salvaCanzoni()
        {
            string salva = string.Empty;

            foreach (ResultYt cnz in this.listacanzoni)
            {
                // Each song gets a trailing DELCANZONE, and the empty last piece is dropped by
                // RemoveEmptyEntries when reading.
                salva = salva + (cnz.serializza() + DELCANZONE);
            }
            PlayerPrefs.SetString(this.guid, salva);
        }
    }
}
