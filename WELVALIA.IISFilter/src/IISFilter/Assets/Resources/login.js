// Login screen: posts the actions of WebLoginScreenHandler to the actions endpoint, in parts
// (token, request_id, part_id, last, data) that the endpoint joins. Answers are {"response": ...}
// or {"error": "..."}.
(function () {
  var config = window.webLoginScreenConfig;
  var partSize = 1000;
  var requestCounter = 0;
  var strings = {};

  function queryParam(name) {
    var pairs = window.location.search.substring(1).split("&");
    for (var i = 0; i < pairs.length; i++) {
      var pair = pairs[i].split("=");
      if (decodeURIComponent(pair[0]) === name) {
        return decodeURIComponent((pair[1] || "").replace(/\+/g, " "));
      }
    }
    return null;
  }

  function text(key, fallback) {
    return strings[key] || fallback;
  }

  function showMessage(message) {
    document.getElementById("message").textContent = message || "";
  }

  function call(method, parameters, onResult) {
    var data = JSON.stringify({ method: method, parameters: parameters || [] });
    var requestId = new Date().getTime() + "_" + (requestCounter++);
    var partId = 0;

    function sendPart() {
      var last = (partId + 1) * partSize >= data.length;
      var body = "alrilix_web_login_screen_actions_token=" + encodeURIComponent(config.token)
        + "&request_id=" + encodeURIComponent(requestId)
        + "&part_id=" + partId
        + "&last=" + (last ? "1" : "0")
        + "&data=" + encodeURIComponent(data.substr(partId * partSize, partSize));
      var req = new XMLHttpRequest();
      req.open("POST", config.actionsUrl, true);
      req.setRequestHeader("Content-Type", "application/x-www-form-urlencoded");
      req.onreadystatechange = function () {
        if (req.readyState !== 4) {
          return;
        }
        if (req.status !== 200) {
          showMessage(text("error_request", "An error occurred:") + " " + req.status);
          return;
        }
        var result = JSON.parse(req.responseText);
        if (result.error !== undefined) {
          showMessage(result.error);
        } else if (!last) {
          partId++;
          sendPart();
        } else {
          onResult(result.response);
        }
      };
      req.send(body);
    }

    sendPart();
  }

  function finish() {
    window.location = queryParam("returnUrl") || "/";
  }

  function checkPush() {
    call("CheckPushChallenge", [], function (result) {
      if (result.Result === 1) {
        finish();
      } else if (result.Result === 0) {
        window.setTimeout(checkPush, 1000);
      }
    });
  }

  function start() {
    call("StartTwoFactorAuthentication", [], function (result) {
      if (result.Whitelisted) {
        finish();
        return;
      }
      var types = result.SuccessfulTwoFaTypes || {};
      if (types.SoftTokensPush) {
        showMessage(text("push_sent", "A push notification was sent to your phone."));
        checkPush();
      }
    });
  }

  document.getElementById("login").onsubmit = function () {
    var otp = document.getElementById("otp").value;
    call("Authenticate", [{ name: "otp", value: otp }], function (result) {
      if (result.Authenticated) {
        finish();
      } else {
        showMessage(text("wrong_otp", "The one-time password is not valid."));
      }
    });
    return false;
  };

  var error = queryParam("errorMessage");
  if (error) {
    showMessage(error);
    document.getElementById("otpFields").style.display = "none";
    return;
  }

  call("GetResources", [], function (result) {
    strings = result.strings || {};
    var elements = document.querySelectorAll("[data-string]");
    for (var i = 0; i < elements.length; i++) {
      var key = elements[i].getAttribute("data-string");
      if (strings[key]) {
        elements[i].textContent = strings[key];
      }
    }
    start();
  });
})();
