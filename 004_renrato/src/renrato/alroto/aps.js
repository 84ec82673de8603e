// The PS screens' editor: loads a record's rowset XML from its item handler into the form and
// saves the changes back as rowset XML (editmode 1 new, 2 changed, 3 deleted; a line's 0 unchanged).
var RS = 'urn:schemas-microsoft-com:rowset', Z = '#RowsetSchema', loaded = false, itemUrl = '', dropDeleted = false;

function apsEdit(url, drop) {
  itemUrl = url; dropDeleted = !!drop;
  document.querySelectorAll('#lines tr[data-mode]').forEach(function (tr) { tr.remove(); });
  fetch(url).then(function (r) { return r.text(); }).then(function (text) {
    var head = new DOMParser().parseFromString(text, 'text/xml').getElementsByTagNameNS(Z, 'row')[0];
    loaded = !!head;
    if (!head) return;
    document.querySelectorAll('[data-field]').forEach(function (i) { i.value = head.getAttribute(i.dataset.field) || ''; });
    Array.prototype.forEach.call(head.getElementsByTagNameNS(Z, 'row'), apsAddLine);
  });
}

function apsAddLine(row) {
  var tr = document.getElementById('template').cloneNode(true);
  tr.removeAttribute('id'); tr.hidden = false;
  tr.dataset.mode = row ? '0' : '1';
  tr.dataset.seqno = row ? row.getAttribute('seqno') || '' : '';
  tr.querySelectorAll('[data-line]').forEach(function (i) {
    i.value = row ? row.getAttribute(i.dataset.line) || '' : '';
    i.oninput = function () { if (tr.dataset.mode == '0') tr.dataset.mode = '2'; };
  });
  document.getElementById('lines').appendChild(tr);
}

function apsRemoveLine(button) {
  var tr = button.closest('tr');
  if (tr.dataset.mode == '1') tr.remove(); else { tr.dataset.mode = '3'; tr.hidden = true; }
}

function attr(name, value) {
  return ' ' + name + '="' + String(value).replace(/&/g, '&amp;').replace(/"/g, '&quot;').replace(/</g, '&lt;') + '"';
}

function apsSave(mode) {
  mode = mode || (loaded ? 2 : 1);
  var xml = '<xml xmlns:rs="' + RS + '" xmlns:z="' + Z + '"><rs:data><z:row';
  document.querySelectorAll('[data-field]').forEach(function (i) { xml += attr(i.dataset.field, i.value); });
  xml += attr('editmode', mode) + '>';
  document.querySelectorAll('#lines tr[data-mode]').forEach(function (tr) {
    if (mode == 3 || (tr.dataset.mode == '3' && dropDeleted)) return; // a deleted record takes its lines along
    xml += '<z:row' + attr('seqno', tr.dataset.seqno) + attr('editmode', tr.dataset.mode);
    tr.querySelectorAll('[data-line]').forEach(function (i) { xml += attr(i.dataset.line, i.value); });
    xml += '/>';
  });
  xml += '</z:row></rs:data></xml>';
  fetch(itemUrl.split('?')[0] + '?save=1', { method: 'POST', headers: { 'Content-Type': 'text/xml' }, body: xml })
    .then(function (r) { return r.text(); }).then(function (answer) {
      document.getElementById('answer').textContent = answer;
      if (answer.indexOf('ok:') != 0 || mode == 3) return;
      var url = new URL(itemUrl, location.href);
      url.searchParams.forEach(function (value, key) {
        var field = document.querySelector('[data-field="' + key + '"]');
        if (field && !field.value) field.value = answer.slice(3);
        if (field) url.searchParams.set(key, field.value);
      });
      apsEdit(url.toString(), dropDeleted);
    });
}

function apsDelete(url) {
  if (!confirm('Delete?')) return;
  fetch(url).then(function (r) { return r.text(); }).then(function (answer) {
    document.getElementById('answer').textContent = answer;
    if (answer == 'True') location.reload();
  });
}
