/*
 * Drives the home photo mode. Show covers the menu with this board, and OnUIShow enters the home
 * photo state. The slider scales the photo camera. OnBtnPhotoClick renders the main camera
 * off-screen and blends a QR image into a copy of that capture. It writes the copy to a temporary
 * PNG and animates the preview frame. Save sends the plain capture to native code, and share
 * passes the temporary file's path. Both rely on a shot having been taken first. Close deletes the
 * file, frees both textures and leaves photo state.
 */
using DG.Tweening;
using Game;
using GameClient;
using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using XPlugin.Data.Json;
using XUI;

namespace UI
{
    public class HomePhotoBoard : SingleUiBehaviour<HomePhotoBoard>
    {
        public GameObject Content_Photo;
        public GameObject Content_Save;
        public Slider Slider_CameraSize;
        public RawImage RawImgScreenShot;
        public GameObject PhotoFrame;
        public GameObject SaveContentButtons;
        public Texture2D QRCode;
        /// <summary>
        /// The plain capture, used for the preview and for saving. It is destroyed and rebuilt on
        /// each shot.
        /// </summary>
        private Texture2D screenShot;
        /// <summary>
        /// The capture with the QR image blended in; its PNG is the temporary file.
        /// </summary>
        private Texture2D screenShot_QR;
        private string fileName;
        /// <summary>
        /// Set only once the temporary file has been written, so close deletes a file only when one
        /// exists.
        /// </summary>
        private bool havePhoto;
        public static void Show()
        {
            UIMod<ModMenu>.Ins.Cover(new string[] { "UI/HomePhotoBoard" });
        }
        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            Content_Photo.SetActive(true);
            Content_Save.SetActive(false);
            havePhoto = false;
            HomeManager.Ins.EnterPhotoState();
            RefreshSlider();
        }

        public void RefreshSlider()
        {
            Slider_CameraSize.value = CameraManager.Ins.GetPhotoCameraSizeRatio();
        }
        public void OnSliderValueChange()
        {
            // Values that do not come from the selected slider are not sent back to the camera,
            // such as the value set in RefreshSlider.
            if (EventSystem.current.currentSelectedGameObject == Slider_CameraSize.gameObject)
            {
                CameraManager.Ins.SetPhotoCameraSize(Slider_CameraSize.value);
            }
        }
        public void OnBtnPhotoClick()
        {
            Content_Photo.SetActive(false);
            Content_Save.SetActive(true);

            DateTime t0 = DateTime.Now;

            int width = Screen.width;
            int height = Screen.height;
            // The main camera renders into a screen-sized texture with a 24-bit depth buffer,
            // which is read back while active. The camera target and the active texture are then
            // reset so rendering goes to the screen again.
            RenderTexture rt = new RenderTexture(width, height, 24);
            CameraManager.Ins.Camera_Main.targetTexture = rt;
            if (screenShot != null) GameObject.Destroy(screenShot);
            screenShot = new Texture2D(width, height, TextureFormat.RGB24, false);
            CameraManager.Ins.Camera_Main.Render();
            RenderTexture.active = rt;
            //将图片保存到TEXTURE2D中
            screenShot.ReadPixels(new Rect(0, 0, width, height), 0, 0); 
            //保存到内存中
            screenShot.Apply(); 
            //还原相机
            CameraManager.Ins.Camera_Main.targetTexture = null;   
            RenderTexture.active = null;   
            GameObject.Destroy(rt);

            DateTime t1 = DateTime.Now;
           
            // The QR image sits 20 px from the right and bottom edges, because pixel origin is
            // bottom-left. With a 1080-wide screen and a 200 px QR image, x = 860, so it covers
            // columns 860–1059 and rows 20–219.
            int x = width - 20 - QRCode.width;
            int y = 20;
            Color[] rect_screenShot = screenShot.GetPixels(x, y, QRCode.width, QRCode.height);
            Color[] rect_QR = QRCode.GetPixels();
            for (int i = 0; i < QRCode.width; i++)
            {
                for (int j = 0; j < QRCode.height; j++)
                {
                    // Both blocks are row-major from the bottom row. The blend uses QR alpha: a =
                    // 1 takes the QR colour, a = 0 keeps the capture, and a = 0.5 mixes 0.2 and
                    // 1.0 into 0.6.
                    int index = j * QRCode.width + i;
                    Color screenShotColor = rect_screenShot[index];
                    Color qrColor = rect_QR[index];
                    float a = qrColor.a;
                    //线性叠加
                    rect_screenShot[index] = screenShotColor * (1 - a) + qrColor * a;
                }
            }

            
            if (screenShot_QR != null) GameObject.Destroy(screenShot_QR);
            screenShot_QR = new Texture2D(width, height, TextureFormat.RGB24, false);
            // Copies the whole capture, which has the same size and format, then overwrites only
            // the corner. The screenShot itself keeps no QR image.
            screenShot_QR.LoadRawTextureData(screenShot.GetRawTextureData());
            screenShot_QR.SetPixels(x, y, QRCode.width, QRCode.height,rect_screenShot);
            screenShot_QR.Apply();

            DateTime t2 = DateTime.Now;
            UnityEngine.Debug.Log("渲染耗时" + (t1 - t0).TotalMilliseconds + "ms");
            UnityEngine.Debug.Log("拷贝二维码耗时" + (t2 - t1).TotalMilliseconds + "ms");
            // The name has per-second precision. Two shots in the same second get the same name,
            // and the second overwrites the first file.
            fileName = "MergeForest" + System.DateTime.Now.ToString("yyyyMMddHHmmss");

            File.WriteAllBytes(GetSaveTempPath(), screenShot_QR.EncodeToPNG());
            havePhoto = true;
            // The preview shows the capture without the QR image.
            RawImgScreenShot.texture = screenShot;
            StatEvent.Camera_Shoot.Trigger();
            // The frame starts at 1.72x, shrinks to 0.9 over 0.25 s, then settles at 1 over 0.1 s.
            // The save buttons stay hidden until both tweens finish.
            PhotoFrame.transform.localScale = new Vector3(1.72f, 1.72f, 1.72f);
            SaveContentButtons.SetActive(false);
            PhotoFrame.transform.DOScale(0.9f, 0.25f).OnComplete(() => {
                PhotoFrame.transform.DOScale(1f, 0.1f).OnComplete(()=> {
                    SaveContentButtons.SetActive(true);
                });
            });
        }

        private string GetSaveTempPath()
        {
            return Application.persistentDataPath + "/" + fileName + ".png";
        }
        public void OnBtnCloseClick()
        {
            if (havePhoto)
            {
                File.Delete(GetSaveTempPath());
            }
            RawImgScreenShot.texture = null;
            if (screenShot != null) { GameObject.Destroy(screenShot); screenShot = null; }
            if (screenShot_QR != null) { GameObject.Destroy(screenShot_QR); screenShot_QR = null; }
            UIMod<ModMenu>.Ins.Back(true);
            HomeManager.Ins.ExitPhotoState();
            HomeMainBoard.Ins.DelayCheckDialogQueue();
        }
        public void OnBtnSaveClick()
        {
            StatEvent.Camera_Save.Trigger();
            // Sends a JPG of the capture without the QR image under fileName. A non-null reply
            // shows the localized tip with the name filled in; null logs an error.
            Client.Ins.Native.SavePhoto(json =>
            {
                if(json != null)
                { 
                  CommonTip.Show(string.Format(LocalizedUtil.T("HomePhoto_Save"),fileName));
                }
                else
                {
                    Debug.LogError("保存失败" + fileName);
                }
            }, fileName, screenShot.EncodeToJPG());
        }

        public void OnBtnShareClick()
        {
            StatEvent.Camera_Share.Trigger();
            // Shares the temporary PNG, which includes the QR image, along with localized text and
            // a store address.
            Client.Ins.Native.Share(LocalizedUtil.T("HomePhoto_Share"),GetSaveTempPath(), "play.google.com/store/apps/details?id=com.example.photogame");
        }
    }
}
