using UnityEngine;

/// <summary>
/// Hint popup that is placed, filled and toggled by its owner.
/// </summary>
public class UIControlHint : MonoBehaviour {

    [SerializeField]
    private LocalText _txtDesc;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void Init(Vector3 pos,string des)
    {
        // Keeps its own z so only the screen x and y follow the given position.
        transform.position = new Vector3(pos.x, pos.y, transform.position.z);
        _txtDesc.text = des;
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
