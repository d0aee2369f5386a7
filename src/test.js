// Script of test.aspx: puts the respondent's answers into the hidden fields that the page reads
// back (Hanswer<i>, Hsender, Hcorrection) and moves the page on.
function field(id) {
    return document.getElementById(id);
}

function answerIndex(id) {
    return id.replace('Answer', '');
}

function isAnswered() {
    for (var i = 0; field('Hanswer' + i); i++) {
        if (field('Hanswer' + i).value != '') return true;
    }
    return false;
}

function init() {
    document.onkeydown = keyDown;
}

// Stores the answer of control id; with Hmode 0 it is the only answer of the question.
function saveAnswer(id, value) {
    var control = field(id);
    var before = isAnswered();
    var old = field('Hanswer' + answerIndex(id)).value;
    if (field('Hmode').value != '1') {
        for (var i = 0; field('Hanswer' + i); i++) {
            if ('Answer' + i == id) continue;
            if (field('Hanswer' + i).value != '') field('Hanswer' + i).value = '';
            if (field('Answer' + i) && field('Answer' + i).type != 'button') field('Answer' + i).checked = false;
        }
    }
    var stored = (control.type == 'checkbox' && !control.checked) ? '' : value;
    field('Hanswer' + answerIndex(id)).value = stored;
    if (before && old != stored) field('Hcorrection').value = '1';
    if (control.type == 'button') submitForm(id);
}

// Posts the page with the control that moved it: Answer<i>, Forw, Back, First or Last.
function submitForm(id) {
    var editable = field('Heditable').value;
    if (editable != '') {
        var text = field(editable).value.replace(/^\s+|\s+$/g, '');
        if (text != '' || field('Hanswer' + answerIndex(editable)).value != '') saveAnswer(editable, text);
    }
    var forward = id == 'Forw' || id == 'Last' || id.indexOf('Answer') == 0;
    if (forward && field('Hskip').value == '0' && !isAnswered()) {
        alert('Please answer the question.');
        return;
    }
    if (forward && field('Hend').value != '' && !confirm(field('Hend').value)) return;
    field('Hsender').value = id;
    field('Form1').submit();
}

// Hkeys holds one key for each answer: the key at position i chooses Answer<i>.
// Home and End go to the first and the last question.
function keyDown(e) {
    e = e || window.event;
    var target = e.target || e.srcElement;
    if (target && target.type == 'text') return true;
    if (e.key == 'Home' || e.key == 'End') {
        submitForm(e.key == 'Home' ? 'First' : 'Last');
        return false;
    }
    var i = field('Hkeys').value.indexOf(e.key);
    if (e.key && e.key.length == 1 && i >= 0 && field('Answer' + i)) {
        if (field('Answer' + i).type == 'text') field('Answer' + i).focus(); else field('Answer' + i).click();
        return false;
    }
    return true;
}
