/*
 * Fetches announcement data from NCMB once per app run and shows a popup, either a version-up
 * prompt or an information message. Nothing is fetched unless NCMB is initialized.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityGame.Utility;
using NCMB;
using UnityGame.App.Manager;
using UnityGame.Core.UI;

namespace UnityGame.App.Presenter {
    public class Announcement : MonoBehaviour {
        private const string ClassName = "Information";
        private const string FieldInfoTextName = "infoText";
        private const string FieldVersionName = "verAndroid";
        private const string FieldInfoName = "infoAndroid";
        /// <summary>
        /// Static, so the flag is shared by all instances. It is set only after a successful,
        /// non-empty result, so a failed fetch is retried the next time Start runs.
        /// </summary>
        private static bool _IsFetch = false;

        void Start() {
            if (!_IsFetch && NCMBSettings._isInitialized) {
                NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject>(ClassName);
                query.FindAsync((objList, e) => {
                    // Only the first returned object is read; an error or empty result does
                    // nothing.
                    if (e == null && objList.Count > 0) {
                        _IsFetch = true;

                        int ncmbVersion = Convert.ToInt32(objList[0][FieldVersionName]);

                        // A stored version above 1 shows the update prompt, whose button opens the
                        // store page for this app's identifier. The info message is then not
                        // shown.
                        if (ncmbVersion > 1) {
                            var param = MessagePopup.GetParamOne(TextData.Get("Versionup"));
                            param.Callback0 = () => {
                                Application.OpenURL($"https://play.google.com/store/apps/details?id={Application.identifier}");
                            };
                            UIManager.Instance.Show(nameof(MessagePopup), new PopupParam().SetParam(param));
                        }
                        else {
                            // Otherwise the info text is shown only when the stored boolean flag
                            // is true.
                            bool isInfo = Convert.ToBoolean(objList[0][FieldInfoName]);
                            if (isInfo) {
                                var param = MessagePopup.GetParamOne(objList[0][FieldInfoTextName].ToString());
                                UIManager.Instance.Show(nameof(MessagePopup), new PopupParam().SetParam(param));
                            }
                        }
                    }
                });
            }
        }
    }
}
