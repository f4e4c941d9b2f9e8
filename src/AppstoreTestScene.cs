/*
 * Responds to UI button clicks by name: "ViewApp" opens the store page for the Android app ID on a
 * device, or logs in the Editor.
 */
using UnityEngine;

public class AppstoreTestScene : MonoBehaviour {

  public string m_appID_IOS = "YOUR_IOS_APP_ID";
  public string m_appID_Android = "YOUR_ANDROID_APP_ID";

  public void OnButtonClick( string buttonName ) {
    
    // Any other button name is ignored.
    if( buttonName == "ViewApp" ) {
    
      if( !Application.isEditor ) {
        
        AppstoreHandler.Instance.openAppInStore( m_appID_Android );
      } else {
        
        Debug.Log( "AppstoreTestScene:: Cannot view app in Editor." );
      }
    }
  }
}
