// Web login screen: runs the 2FA steps of WebLoginScreenHandler through the page's callbacks
// (webloginscreen_onRequest, webloginscreen_onLoginComplete, webloginscreen_onError) and shows
// the one-time password form in #root.
(function () {
  var root = document.getElementById("root");
  var strings = {};

  function text(key, fallback) {
    return strings[key] || fallback;
  }

  function request(method, parameters, onResult) {
    webloginscreen_onError(null);
    webloginscreen_onRequest({ method: method, parameters: parameters }, onResult, webloginscreen_onError);
  }

  function complete() {
    webloginscreen_onLoginComplete(webloginscreen_onError);
  }

  function checkPush() {
    request("CheckPushChallenge", [], function (result) {
      if (result.Result === 1) {
        complete();
      } else if (result.Result === 0) {
        window.setTimeout(checkPush, 1000);
      }
    });
  }

  function showOtpForm(pushSent) {
    root.innerHTML = "<form id=\"webloginscreen_form\" autocomplete=\"off\"><h1></h1><p></p>"
      + "<label for=\"webloginscreen_otp\"></label> <input id=\"webloginscreen_otp\" name=\"otp\" type=\"text\" inputmode=\"numeric\"> "
      + "<button type=\"submit\"></button></form>";
    root.querySelector("h1").textContent = text("title", "Two-factor authentication");
    root.querySelector("p").textContent = pushSent ? text("push_sent", "A push notification was sent to your phone.") : "";
    root.querySelector("label").textContent = text("otp_label", "One-time password");
    root.querySelector("button").textContent = text("login", "Log in");
    document.getElementById("webloginscreen_form").onsubmit = function () {
      var otp = document.getElementById("webloginscreen_otp").value;
      request("Authenticate", [{ name: "otp", value: otp }], function (result) {
        if (result.Authenticated) {
          complete();
        } else {
          webloginscreen_onError(text("wrong_otp", "The one-time password is not valid."));
        }
      });
      return false;
    };
  }

  request("GetResources", [], function (resources) {
    strings = resources.strings || {};
    request("StartTwoFactorAuthentication", [{ name: "sendPush", value: true }], function (result) {
      if (result.Whitelisted) {
        complete();
        return;
      }
      var pushSent = !!(result.SuccessfulTwoFaTypes && result.SuccessfulTwoFaTypes.SoftTokensPush);
      showOtpForm(pushSent);
      if (pushSent) {
        checkPush();
      }
    });
  });
})();
