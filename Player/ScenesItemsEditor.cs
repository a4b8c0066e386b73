// The ItemsEditor scene as a blank placeholder built in code.
using System.Linq;
using StoreManeger;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        static readonly string[] editorInputs = { "inputCode", "inputName", "inputBrand", "inputWeight", "inputWidth", "inputHeight", "inputDepth", "inputDesc", "inputNote",
            "inputCode2", "inputP_D", "inputE_D", "inputPrice", "inputDprt", "inputCate", "inputParent", "inputDesc2", "inputNote2", "inputLayer" };

        static void ItemsEditor()
        {
            var b = new SceneBuilder();
            Common(b);
            global::ItemsEditor editor = b.Script<global::ItemsEditor>();
            b.Script<BundleThumbsManager>();
            b.Script<TrackProgress>();
            b.Script<StoreDataUploader>();
            b.Script<AssetsDownloader>();
            b.Fill();
            // The icons the editor shows before an item's own thumb or image: sprites named after their image.
            foreach (Image icon in new[] { editor.ThumbImg, editor.NoThumbImg, editor.BundleIcon, editor.ImageIcon })
            {
                icon.sprite = Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
                icon.sprite.name = icon.name;
            }
            editor.inputFields.AddRange(editorInputs.Select(n => b.Obj(n).GetComponent<TMP_InputField>()));
            foreach (GameObject hidden in new[] { editor.Frame_ItemSort, editor.Frame_Cover, editor.AddNewSection, editor.ImgTick, editor.ImgError })
                hidden.SetActive(false);
            // The frame switches and the store button, as the scene's buttons would call them.
            b.Obj("BtnEditYouritem", typeof(Button)).GetComponent<Button>().onClick.AddListener(() => { editor.Frame_ItemInfo.SetActive(false); editor.Frame_ItemSort.SetActive(true); });
            b.Obj("BtnGeneralItems", typeof(Button)).GetComponent<Button>().onClick.AddListener(() => { editor.Frame_ItemSort.SetActive(false); editor.Frame_ItemInfo.SetActive(true); });
            b.Obj("BtnGotoStore", typeof(Button)).GetComponent<Button>().onClick.AddListener(editor.Load_Store);
            b.Wire();
        }
    }
}
