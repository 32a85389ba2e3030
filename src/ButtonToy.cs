/*
 * List button for one toy: Initialize shows the toy's nickname, and a click passes that toy to the
 * owner's selectToy callback, doing nothing if none is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonToy : MonoBehaviour {

    public delegate void SelectToy(MasterController.Toy selectedToy);

    private MasterController.Toy mToy;

    public Text m_Label;

    public SelectToy selectToy;

    public void Initialize(MasterController.Toy toy) {
        mToy = toy;
        m_Label.text = toy.nickname;
    }

    public void OnButtonSelectClick() {
        if (selectToy != null)
            selectToy(mToy);
    }
}
