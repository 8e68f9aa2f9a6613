using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class LingoonaGrammarFormatter : MonoBehaviour
{
    Text text;

    [SerializeField]
    public string Template;

    [SerializeField]
    public List<string> Parameters;

    // Use this for initialization
    void Start()
    {
        text = GetComponent<Text>();
    }

    // Update is called once per frame
    void Update()
    {
        if(text)
        {
            // Rebuilds the text every frame, so changes to Template or Parameters show up on the
            // next frame.
            text.text = Lingoona.Grammar.useGrammar(Template, Parameters);
        }
    }
}
