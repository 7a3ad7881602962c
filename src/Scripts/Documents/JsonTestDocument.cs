/*
 * Test harness driven from the Inspector. Ticking test builds a sample MailObj on the next Update,
 * and ticking test2 reads the whole file at DocumentPath; each flag clears itself after one run.
 */
using UnityEngine;

using System.IO;

using CMSimpleJSON;

public class JsonTestDocument : MonoBehaviour
{
    public string DocumentPath;
    public DocumentObj dummyDoc;
    public bool test, test2;


    private void writeSampleDocument()
    {
        DocumentObj dummyDoc = new DocumentObj();
        dummyDoc.documentType = DocumentType.Lore;
        dummyDoc.title = "Titlez";

        // Serialises the Inspector-assigned dummyDoc field with JsonUtility and overwrites the
        // file at DocumentPath.
        using (StreamWriter sw = new StreamWriter(DocumentPath))
        {
            string json = JsonUtility.ToJson(this.dummyDoc);
            sw.Write(json);
        }
    }

    private void writeSampleMail()
    {
        MailObj dummyDoc = new MailObj();
        dummyDoc.documentType = DocumentType.Lore;
        dummyDoc.title = "Titlez";

        dummyDoc.from = "FromTest";
        dummyDoc.to = "ToTest";
    }

    private void loadSampleDocument()
    {
        using (StreamReader sr = new StreamReader(DocumentPath))
        {
            string json = sr.ReadToEnd();
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Checked every frame, so a flag set in the Inspector fires once and is then reset.
        if (test)
        {
            writeSampleMail();
            test = false;
        }
        if (test2)
        {
            loadSampleDocument();
            test2 = false;
        }
    }
}
