# 通过 HTTP 测试网站的五个任务：先用 start.sh 和 tests/data.sql 启动网站，再像浏览器一样 GET 页面、回传隐藏字段。
# 各测试按文件中的顺序依次修改同一个数据库。
import os, re, signal, subprocess, time
from urllib.parse import urlencode
from urllib.request import urlopen

import pytest

ROOT = os.path.dirname(os.path.dirname(os.path.abspath(__file__)))
BASE = 'http://127.0.0.1:8080/'


@pytest.fixture(scope='module', autouse=True)
def site():
    proc = subprocess.Popen([os.path.join(ROOT, 'start.sh'), os.path.join(ROOT, 'tests', 'data.sql')], start_new_session=True)
    try:
        for _ in range(120):
            try:
                get('Yx_ManageMessages.aspx')
                break
            except OSError:
                time.sleep(1)
        yield
    finally:
        os.killpg(proc.pid, signal.SIGTERM)
        proc.wait()


def get(path):
    return urlopen(BASE + path, timeout=120).read().decode()


def post(path, page, **fields):
    """回传页面的隐藏字段以及给出的字段"""
    data = dict(re.findall(r'<input type="hidden" name="([^"]+)" id="[^"]*" value="([^"]*)"', page))
    data.update(fields)
    return urlopen(BASE + path, urlencode(data).encode(), timeout=120).read().decode()


def rows(page):
    """列表页的各行：(标题, 会员, 状态, id)"""
    return re.findall(r'<td>([^<]*)</td><td>([^<]*)</td><td>[^<]*</td><td>(.*?)</td><td><a href="Yx_ManageMessagesH.aspx\?id=(\d+)"', page)


def second_page(page):
    """在列表页上翻到第 2 页"""
    return rows(post('Yx_ManageMessages.aspx', page, __EVENTTARGET='GridView1', __EVENTARGUMENT='Page$2'))


def all_rows():
    page = get('Yx_ManageMessages.aspx')
    return rows(page) + second_page(page)


def state(id):
    return {r[3]: r[2] for r in all_rows()}[id]


def test_list_newest_first_with_state_and_paging():
    page = get('Yx_ManageMessages.aspx')
    first = rows(page)
    assert [r[0] for r in first] == ['m%02d' % n for n in range(12, 2, -1)]
    assert first[0][1:] == ('carol', '未回复', '12')
    assert first[2][2] == '<font color=red>已回复</font>'
    assert 'Yx_DelMessages.aspx?id=12' in page
    assert [r[0] for r in second_page(page)] == ['m02', 'm01']


def test_reply():
    assert 'b02</textarea>' in get('Yx_ManageMessagesH.aspx?id=2')
    page = get('Yx_ManageMessagesH.aspx?id=3')
    assert re.search(r'id="TextBox2">\s*</textarea>', page)
    answer = post('Yx_ManageMessagesH.aspx?id=3', page, TextBox2='a b "c" \'d\' <e>=!', Button1='回复')
    assert "alert('回复成功！')" in answer
    assert '已回复' in state('3')
    assert 'abcde=!</textarea>' in get('Yx_ManageMessagesH.aspx?id=3')
    long = 'x' * 5000  # 超过 4000 个字符时以 nvarchar(max) 传送
    post('Yx_ManageMessagesH.aspx?id=4', get('Yx_ManageMessagesH.aspx?id=4'), TextBox2=long, Button1='回复')
    assert long + '</textarea>' in get('Yx_ManageMessagesH.aspx?id=4')


def test_reply_refuses_empty_text_and_missing_id():
    page = get('Yx_ManageMessagesH.aspx?id=5')
    assert "alert('请输入回复的内容！')" in post('Yx_ManageMessagesH.aspx?id=5', page, TextBox2='  ', Button1='回复')
    assert state('5') == '未回复'
    assert "alert('参数传递错误！')" in get('Yx_ManageMessagesH.aspx')


def test_delete():
    assert "alert('删除成功！')" in get('Yx_DelMessages.aspx?id=1')
    assert [r[3] for r in all_rows()] == [str(n) for n in range(12, 1, -1)]
    assert "alert('参数传递错误！')" in get('Yx_DelMessages.aspx')


def test_send_to_one_member():
    page = get('Yx_SendVip.aspx')
    assert re.findall(r'<option value="(\d+)">(\w+)</option>', page) == [('1', 'alice'), ('2', 'bob'), ('3', 'carol')]
    answer = post('Yx_SendVip.aspx', page, kind='单发', username='2', title1='to bob', content1='hi', Button1='发送')
    assert "alert('发送成功！')" in answer
    assert rows(get('Yx_ManageMessages.aspx'))[0] == ('tobob', 'bob', '<font color=red>已回复</font>', '13')
    assert "alert('没有要发送信息的对象!')" in post('Yx_SendVip.aspx', page, kind='单发', title1='t', content1='c', Button1='发送')
    post('Yx_SendVip.aspx', page, kind='单发', username='1', title1=' ', content1='c', Button1='发送')
    assert len(all_rows()) == 12


def test_send_to_all_members():
    page = post('Yx_SendVip.aspx', get('Yx_SendVip.aspx'), kind='群发', __EVENTTARGET='kind$1')
    assert 'id="title2"' in page and 'id="title1"' not in page
    answer = post('Yx_SendVip.aspx', page, kind='群发', title2='to "all" <x>', content2="it's", Button2='群发')
    assert "alert('发送成功！')" in answer
    sent = [r for r in rows(get('Yx_ManageMessages.aspx')) if r[0] == 'toallx']
    assert sorted(r[1] for r in sent) == ['alice', 'bob', 'carol']
