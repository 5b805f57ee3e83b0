// Stand-in for Streamer.bot's WebSocket server, a host program that is not rebuilt here. It speaks
// only the part of the protocol the OBS dock uses: Hello (with a fresh salt and challenge when a
// password is set), Authenticate, Subscribe and DoAction, and it sends custom General events to
// the clients subscribed to them. Started by hand it prints each DoAction and broadcasts each JSON
// line read from standard input:  node stubs/streamerbot/server.js [--port 8080] [--password pw]
'use strict';
const crypto = require('crypto');
const { EventEmitter } = require('events');
const readline = require('readline');
const { WebSocketServer } = require('ws');

const sha256 = text => crypto.createHash('sha256').update(text, 'utf8').digest('base64');

function startServer({ host = '127.0.0.1', port = 8080, password = '' } = {}) {
    const server = new EventEmitter();
    server.actions = [];
    const wss = new WebSocketServer({ host, port });
    const clients = new Set();

    wss.on('connection', socket => {
        const client = { socket, authenticated: !password, custom: false };
        const salt = crypto.randomBytes(16).toString('base64');
        const challenge = crypto.randomBytes(16).toString('base64');
        const send = message => socket.send(JSON.stringify(message));
        clients.add(client);
        socket.on('close', () => clients.delete(client));
        send(Object.assign({ request: 'Hello', info: { name: 'Streamer.bot stand-in', version: '0.0.0' } },
            password ? { authentication: { salt, challenge } } : {}));
        socket.on('message', raw => {
            let request;
            try { request = JSON.parse(raw.toString()); } catch (error) { return; }
            const answer = (ok, extra) => send(Object.assign({ id: request.id, status: ok ? 'ok' : 'error' }, extra));
            if (request.request === 'Authenticate') {
                client.authenticated = !password || request.authentication === sha256(sha256(password + salt) + challenge);
                return answer(client.authenticated, client.authenticated ? {} : { error: 'Authentication failed' });
            }
            if (!client.authenticated) return answer(false, { error: 'Authentication required' });
            if (request.request === 'Subscribe') {
                const custom = request.events && request.events.General;
                client.custom = client.custom || (Array.isArray(custom) && custom.includes('Custom'));
                return answer(true, { events: request.events });
            }
            if (request.request === 'DoAction') {
                const action = { name: request.action && request.action.name, args: request.args || {} };
                server.actions.push(action);
                server.emit('action', action);
                return answer(true);
            }
            answer(false, { error: 'Unknown request' });
        });
    });

    // Sends data as a custom General event to every authenticated client subscribed to it.
    server.broadcast = data => {
        const message = JSON.stringify({ timeStamp: new Date().toISOString(), event: { source: 'General', type: 'Custom' }, data });
        for (const client of clients) if (client.authenticated && client.custom) client.socket.send(message);
    };
    server.close = () => new Promise(resolve => { for (const client of clients) client.socket.terminate(); wss.close(() => resolve()); });
    return new Promise((resolve, reject) => {
        wss.on('listening', () => { server.port = wss.address().port; resolve(server); });
        wss.on('error', reject);
    });
}

module.exports = { startServer };

if (require.main === module) {
    const option = name => { const index = process.argv.indexOf(name); return index < 0 ? undefined : process.argv[index + 1]; };
    startServer({ port: Number(option('--port') || 8080), password: option('--password') || '' }).then(server => {
        console.log(`Streamer.bot stand-in listening on ws://127.0.0.1:${server.port}/`);
        server.on('action', action => console.log(JSON.stringify(action)));
        readline.createInterface({ input: process.stdin }).on('line', line => {
            if (!line.trim()) return;
            try { server.broadcast(JSON.parse(line)); } catch (error) { console.error(`Not JSON: ${error.message}`); }
        });
    }, error => { console.error(error.message); process.exit(1); });
}
