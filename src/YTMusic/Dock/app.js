// OBS dock: shows the current song and the request queue that the extension's actions broadcast
// through Streamer.bot's WebSocket server, and runs the YTMusicDock action for each control.
'use strict';
(function () {
    var storageKey = 'ytmusicDock';
    var reconnectDelay = 3000;
    var settings = { address: 'ws://127.0.0.1:8080/', password: '' };
    var socket = null, reconnectTimer = null, authFailed = false, nextId = 1, pending = {};
    var $ = function (id) { return document.getElementById(id); };
    try { Object.assign(settings, JSON.parse(localStorage.getItem(storageKey) || '{}')); } catch (error) { }

    function setState(text, kind) { var state = $('state'); state.textContent = text; state.className = 'state ' + kind; }

    function send(request, fields) {
        var message = Object.assign({ request: request, id: request + '-' + nextId++ }, fields);
        socket.send(JSON.stringify(message));
        return message.id;
    }

    // base64(sha256(base64(sha256(password + salt)) + challenge)), as the server checks it.
    function sha256(text) {
        return crypto.subtle.digest('SHA-256', new TextEncoder().encode(text)).then(function (hash) {
            return btoa(String.fromCharCode.apply(null, new Uint8Array(hash)));
        });
    }

    function connect() {
        clearTimeout(reconnectTimer);
        authFailed = false;
        if (socket) { socket.onclose = null; socket.close(); }
        setState('Connecting…', 'connecting');
        try { socket = new WebSocket(settings.address); } catch (error) { setState('Invalid server address', 'failed'); return; }
        socket.onmessage = function (event) { receive(JSON.parse(event.data)); };
        socket.onclose = function () {
            socket = null;
            // A wrong password would fail again: the dock waits until the settings are saved.
            if (authFailed) return;
            setState('Disconnected · reconnecting', 'disconnected');
            reconnectTimer = setTimeout(connect, reconnectDelay);
        };
    }

    function subscribe() {
        pending[send('Subscribe', { events: { General: ['Custom'] } })] = function (ok) {
            if (!ok) return setState('Subscription refused', 'failed');
            setState('Connected', 'connected');
            command('state');
        };
    }

    function receive(message) {
        if (message.request === 'Hello') {
            var auth = message.authentication;
            if (!auth) return subscribe();
            sha256(settings.password + auth.salt).then(function (secret) { return sha256(secret + auth.challenge); }).then(function (answer) {
                pending[send('Authenticate', { authentication: answer })] = function (ok) {
                    if (ok) return subscribe();
                    authFailed = true;
                    setState('Wrong password · check the dock settings', 'failed');
                    socket.close();
                };
            });
            return;
        }
        if (message.id && pending[message.id]) {
            var handler = pending[message.id];
            delete pending[message.id];
            return handler(message.status === 'ok');
        }
        if (message.event && message.event.source === 'General' && message.event.type === 'Custom') {
            var data = message.data;
            if (typeof data === 'string') { try { data = JSON.parse(data); } catch (error) { return; } }
            if (data && data.dock === 'YTMusicDock') render(data);
        }
    }

    function command(name) {
        if (socket && socket.readyState === WebSocket.OPEN) send('DoAction', { action: { name: 'YTMusicDock' }, args: { command: name } });
    }

    function line(className, text) { var element = document.createElement('div'); element.className = className; element.textContent = text; return element; }

    function render(data) {
        var song = data.song || {};
        $('title').textContent = song.title || 'Nothing playing';
        $('artist').textContent = song.artist || '';
        $('artwork').hidden = !song.artwork;
        if (song.artwork) $('artwork').src = song.artwork;
        $('playback').textContent = song.title ? (data.paused ? 'Paused' : 'Playing') : '';
        $('toggle').textContent = data.paused || !song.title ? 'Play' : 'Pause';
        var queue = $('queue');
        queue.textContent = '';
        (data.queue || []).forEach(function (item) {
            var entry = document.createElement('li');
            entry.appendChild(line('title', item.title || ''));
            entry.appendChild(line('artist', item.artist || ''));
            if (item.requester) entry.appendChild(line('requester', 'Requested by ' + item.requester));
            queue.appendChild(entry);
        });
        $('empty').hidden = queue.children.length > 0;
    }

    document.querySelectorAll('#controls button').forEach(function (button) {
        button.addEventListener('click', function () { command(button.getAttribute('data-command')); });
    });
    $('settings-toggle').addEventListener('click', function () {
        var form = $('settings');
        form.hidden = !form.hidden;
        $('settings-toggle').setAttribute('aria-expanded', String(!form.hidden));
    });
    $('settings').addEventListener('submit', function (event) {
        event.preventDefault();
        settings.address = $('address').value.trim();
        settings.password = $('password').value;
        localStorage.setItem(storageKey, JSON.stringify(settings));
        $('settings').hidden = true;
        connect();
    });
    $('address').value = settings.address;
    $('password').value = settings.password;
    connect();
})();
