/*
 * Synchronously downloads a tab-separated sheet of dialogues and writes one localization text file
 * per language. DownloadSheet calls GET, which opens the response and hands its reader to
 * GenerateDialogueFile. That method builds a brace-wrapped list of "key":"value" pairs for each
 * language and writes each one under BASE_FOLDER.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using UnityEngine;

public class DialogueDownloader
{
    private const string SHEET_URL = "https://docs.example/spreadsheets/dialogues/pub?gid=0&single=true&output=tsv";
    private static Dictionary<Languages, string> languagesFiles = new Dictionary<Languages, string>
	{
        { Languages.PORTUGUESE, "pt_br" },
        { Languages.ENGLISH, "en_us" },
    };

    /// <summary>
    /// Maps sheet column index to language. Column 0 holds the key, and output slot i reads column
    /// i + 1, so keys here must run 1..n to match the languagesFiles count.
    /// </summary>
    private static Dictionary<int, Languages> languagesColumnOrder = new Dictionary<int, Languages>
    {
        { 1, Languages.PORTUGUESE },
        { 2, Languages.ENGLISH }
    };

    public static string BASE_FOLDER = "Assets/_Project/Resources/Localization/";

    public static void DownloadSheet()
    {
        GET(SHEET_URL);
    }

    private static void GenerateDialogueFile(StreamReader reader)
    {
        string[] dialogues = new string[languagesFiles.Keys.Count];
        for (int i = 0; i < dialogues.Length; i++)
        {
            dialogues[i] = "{";
        }

        //Skip
        string skipped = reader.ReadLine();
        // The line read above is the header row. Every later line is a key followed by one column
        // per language, and rows with an empty key are skipped.
        while((skipped = reader.ReadLine()) != null)
        {
            string[] translations = skipped.Split('\t');
            if (string.IsNullOrEmpty(translations[0]))
            {
                continue;
            }
            
            for (int i = 0; i < dialogues.Length; i++)
            {
                Debug.Log("Add dialogue : " + translations[0]);
                // A row "greeting\tOlá\tHello" appends "greeting":"Olá", to the pt_br text and
                // "greeting":"Hello", to the en_us text.
                dialogues[i]+= "\"" + translations[0] + "\":" + "\"" + translations[i+1] + "\","; 

            }
        }

        for(int i = 0; i < dialogues.Length; i++)
        {
            // Drops the trailing comma left by the last entry before closing the brace.
            dialogues[i] = dialogues[i].Remove(dialogues[i].Length - 1);
            dialogues[i] += "}";
            System.IO.File.WriteAllText(BASE_FOLDER + languagesFiles[languagesColumnOrder[i + 1]] + ".txt", dialogues[i]);
        }
        
        Debug.Log("UpdateFinished");
    }

    private static StreamReader GET(string uri)
    {
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);

        using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
        using (Stream stream = response.GetResponseStream())
        using (StreamReader reader = new StreamReader(stream))
        {
            Debug.Log("Connection successfull");
            GenerateDialogueFile(reader);
            return reader;
        }
    }
}
