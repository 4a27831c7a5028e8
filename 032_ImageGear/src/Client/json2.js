// JSON for the thumbnail list's client (json2's JSON.parse / JSON.stringify): the browsers served have it built
// in; where not, it is made from the AJAX library's serializer.
if (typeof(JSON) === 'undefined') {
    JSON = {
        parse: function (text) { return Sys.Serialization.JavaScriptSerializer.deserialize(text); },
        stringify: function (value) { return Sys.Serialization.JavaScriptSerializer.serialize(value); }
    };
}
if (typeof(Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();
