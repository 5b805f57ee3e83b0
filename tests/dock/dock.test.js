// The OBS dock page in headless Chromium against the Streamer.bot stand-in.
'use strict';
const test = require('node:test');
const assert = require('node:assert');
const path = require('path');
const { pathToFileURL } = require('url');
const { chromium } = require('playwright-core');
const { startServer } = require('../../stubs/streamerbot/server.js');

const dock = pathToFileURL(path.join(__dirname, '..', '..', 'src', 'YTMusic', 'Dock', 'index.html')).href;
let browser;

test.before(async () => {
    browser = await chromium.launch({ executablePath: '/usr/bin/chromium', args: ['--no-sandbox', '--disable-gpu', '--disable-quic',
        '--no-first-run', '--disable-background-networking', '--disable-component-update', '--disable-sync'] });
});
test.after(() => browser && browser.close());

// Resolves once the stand-in has received the YTMusicDock action with this command.
function received(server, command) {
    const match = action => action.name === 'YTMusicDock' && action.args.command === command;
    if (server.actions.some(match)) return Promise.resolve();
    return new Promise(resolve => server.on('action', function listen(action) { if (match(action)) { server.off('action', listen); resolve(); } }));
}

async function openDock(port, password) {
    const page = await (await browser.newContext()).newPage();
    await page.goto(dock);
    await page.click('#settings-toggle');
    await page.fill('#address', `ws://127.0.0.1:${port}/`);
    await page.fill('#password', password);
    await page.click('#settings button[type=submit]');
    return page;
}

test('shows the broadcast song and queue, and sends the controls', { timeout: 20000 }, async t => {
    const server = await startServer({ port: 0, password: 'secret' });
    t.after(() => server.close());
    const page = await openDock(server.port, 'secret');
    await received(server, 'state');
    await page.waitForFunction(() => document.getElementById('state').textContent === 'Connected');
    server.broadcast({ dock: 'YTMusicDock', song: { title: 'Song A', artist: 'Artist A' }, paused: true,
        queue: [{ title: 'Queued 1', artist: 'Band 1', requester: 'viewer1' }, { title: 'Queued 2', artist: 'Band 2', requester: 'viewer2' }] });
    await page.waitForFunction(() => document.getElementById('title').textContent === 'Song A');
    assert.strictEqual(await page.textContent('#artist'), 'Artist A');
    assert.strictEqual(await page.textContent('#toggle'), 'Play');
    assert.deepStrictEqual(await page.$$eval('#queue li', items => items.map(item => item.textContent)),
        ['Queued 1Band 1Requested by viewer1', 'Queued 2Band 2Requested by viewer2']);
    await page.click('[data-command=next]');
    await received(server, 'next');
});

test('a wrong password shows the authentication failure', { timeout: 20000 }, async t => {
    const server = await startServer({ port: 0, password: 'secret' });
    t.after(() => server.close());
    const page = await openDock(server.port, 'wrong');
    await page.waitForFunction(() => document.getElementById('state').textContent.startsWith('Wrong password'));
    await page.click('[data-command=next]');
    assert.deepStrictEqual(server.actions, []);
});
