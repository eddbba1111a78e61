/*
 * Represents one song entry, with an id, a thumbnail, a title and start and end times in float and
 * int form. It converts to and from a "|+|"-joined text form that is used inside a playlist's song
 * string.
 */
using System;
using UnityEngine;

public class ResultYt
{

    public GameObject risultato;

    public string id, tumb, titolo;

    private const string DEL = "|+|";

    /// <summary>
    /// -99 marks an unset time; PlaylistScrollItem checks tempoFine and tempoInitS against it.
    /// </summary>
    public float tempoInit = -99f;

    public float tempoFine = -99f;

    public int tempoInitS = -99;

    public int tempoFineS = -99;

    public void Copia(ResultYt copia)
    {
        this.id = copia.id;

        this.tumb = copia.tumb;

        this.titolo = copia.titolo;

        this.tempoInit = copia.tempoInit;

        this.tempoInitS = copia.tempoInitS;

        this.tempoFine = copia.tempoFine;

        this.tempoFineS = copia.tempoFineS;
    }

    public bool deserializza(string canzone)
    {
        try
        {
            // Needs seven pieces, and extra pieces are ignored. With fewer pieces, such as
            // "a|+|b|+|c", the index throws and the method returns false; an unparseable number
            // becomes 0, not -99.
            string[] dati = canzone.Split(new string[] { DEL }, StringSplitOptions.None);
            this.id = dati[0];

            this.tumb = dati[1];

            this.titolo = dati[2];

            float.TryParse(dati[3], out this.tempoInit);
            float.TryParse(dati[4], out this.tempoFine);

            int.TryParse(dati[5], out this.tempoInitS);
            int.TryParse(dati[6], out this.tempoFineS);
            return true;
        }
        catch (Exception)
        {
        }
        return false;
    }

    public string serializza()
    {
        return this.id + DEL +
        this.tumb + DEL +
        this.titolo + DEL +
        this.tempoInit + DEL +
        this.tempoFine + DEL +
        this.tempoInitS + DEL +
        this.tempoFineS;
    }
}
