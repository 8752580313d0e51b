#!/bin/bash
# Drives the page over HTTP with curl, as a browser does. Each run serves a copy of src/
# with an empty database of its own on TEST_PORT (default 8090) and stops what it started.
cd "$(dirname "$0")/.."
T=$(mktemp -d); cp -r src "$T/site"; rm -rf "$T/site/App_Data/"*.db "$T/site/xls"
export ROOT=$T/site PORT=${TEST_PORT:-8090} RUN=$T/run
trap 'kill $(cat "$RUN/pids"); rm -rf "$T"' EXIT
./start.sh > /dev/null || exit 1
SITE=http://127.0.0.1:$PORT U=http://127.0.0.1:$PORT/manage/Mail.aspx P=$T/page J=$T/cookies
passed=0 failed=0

db() { sqlite3 "$ROOT/App_Data/mail.db" "$@"; }
seed() {
    db "DELETE FROM ZL_MailReceive; INSERT INTO ZL_MailReceive (ID, ReEmail, FromName, Type) VALUES
        (1, 'a@x.com', 'Alice', 1), (2, 'b@x.com', 'Bob', 2), (3, 'c@x.com', 'Carol', 1), (4, 'd@x.com', 'Dan', 9);"
}
# get URL [curl args]: the page goes to $P, prints "status redirect"
get() { curl -s -b "$J" -c "$J" -o "$P" -w '%{http_code} %{redirect_url}' "$@"; }
hidden() { grep -o "name=\"$1\" id=\"$1\" value=\"[^\"]*\"" "$P" | sed 's/.*value="//;s/"$//'; }
# post URL [curl -F args]: posts the form of the page in $P back, as its buttons and scripts do
post() { get "$1" --form-string __VIEWSTATE="$(hidden __VIEWSTATE)" --form-string __EVENTVALIDATION="$(hidden __EVENTVALIDATION)" "${@:2}"; }
has() { grep -qF -- "$1" "$P"; }
rows() { grep -c 'name="Item"' "$P"; }
ids() { db "SELECT group_concat(ID || ':' || Type) FROM (SELECT * FROM ZL_MailReceive ORDER BY ID)"; }
# link TEXT: the URL of the page's link TEXT
link() { echo "$U$(grep -o "href=[^>]*>$1<" "$P" | sed 's/^href="\?\(Mail.aspx\)\?//;s/"\?>.*//')"; }
csv() { printf "$2" | iconv -f UTF-8 -t GBK > "$T/$1"; }

admin_gate() {
    seed && [ "$(get "$U")" = "302 $SITE/Login.aspx" ] && ! has a@x.com &&
    [ "$(get "$SITE/Login.aspx" -d name=admin -d password=admin888)" = "302 $U" ] &&
    [ "$(get "$U")" = "200 " ] && has a@x.com
}
list() {
    seed && db "INSERT INTO ZL_MailType VALUES (3, '<i>新</i>'); UPDATE ZL_MailReceive SET FromName = '<b>Carol</b>', Type = 3 WHERE ID = 3" &&
    get "$U" > /dev/null && has '<td>Alice</td><td>a@x.com</td><td>默认分类</td>' && has '">&lt;i&gt;新&lt;/i&gt;</a>' &&
    has '<td>&lt;b&gt;Carol&lt;/b&gt;</td><td>c@x.com</td><td>&lt;i&gt;新&lt;/i&gt;</td>' &&
    has '<td>Bob</td><td>b@x.com</td><td>导入邮箱</td>' && has '<td>Dan</td><td>d@x.com</td><td></td>' &&
    has '<span id="Allnum">4</span>' && [ "$(grep -o '<a href="Mail.aspx?TypeName=' "$P" | wc -l)" = 3 ]
}
filter_by_type() {
    seed && get "$U" > /dev/null && get "$(link 导入邮箱)" > /dev/null &&
    [ "$(rows)" = 1 ] && has b@x.com && has '<span id="Allnum">1</span>'
}
page_through() {
    seed && get "$U?txtPage=3" > /dev/null && [ "$(rows)" = 3 ] && has '<option value="2">2</option>' && ! has d@x.com &&
    post "$U" --form-string __EVENTTARGET=DropDownList1 -F DropDownList1=2 -F txtPage=3 > /dev/null &&
    [ "$(rows)" = 1 ] && has d@x.com && has '<span id="Nowpage">2</span>' &&
    post "$U" --form-string __EVENTTARGET=txtPage -F DropDownList1=1 -F txtPage=2 > /dev/null && [ "$(rows)" = 2 ] &&
    get "$(link 默认分类)&txtPage=1" > /dev/null && [ "$(rows)" = 1 ] && has a@x.com &&
    get "$(link 下一页)" > /dev/null && [ "$(rows)" = 1 ] && has c@x.com && ! has b@x.com &&
    get "$(link 上一页)" > /dev/null && has a@x.com && get "$(link 尾页)" > /dev/null && has c@x.com &&
    get "$(link 首页)" > /dev/null && has a@x.com && has '<span id="PageSize">2</span>'
}
import_csv() {
    seed && csv a.csv '别名,邮箱\n张三,zs@x.com\n李四,b@x.com\n王五,notanemail\n' && csv a.txt 'x,y\n' &&
    get "$U" > /dev/null && post "$U" -F btnImport=导入 -F "fileImps=@$T/a.csv" > /dev/null &&
    has "SetPorgressBar('100')" && has 'SetCompleted()' && has "alert('导入1封邮箱！2封邮箱重复或不符合邮箱地址规则！！')" &&
    [ "$(db "SELECT FromName || Type FROM ZL_MailReceive WHERE ReEmail = 'zs@x.com'")" = 张三2 ] &&
    get "$U" > /dev/null && has '<td>张三</td><td>zs@x.com</td><td>导入邮箱</td>' &&
    post "$U" -F btnImport=导入 -F "fileImps=@$T/a.txt" > /dev/null && has "alert('上传的文件不是符合扩展名csv" &&
    [ "$(db 'SELECT count(*) FROM ZL_MailReceive')" = 5 ]
}
template() {
    seed && get "$U" > /dev/null && post "$U" -F __EVENTTARGET=LinkButton1 -D "$T/head" > /dev/null &&
    grep -qi "attachment; filename=$(date +%Y%m%d)%e9%82%ae%e7%ae%b1" "$T/head" && [ "$(iconv -f GB2312 "$P")" = '别名,邮箱,' ] &&
    cp "$P" "$T/t.csv" && printf '赵六,zl@x.com\n' | iconv -t GBK >> "$T/t.csv" && get "$U" > /dev/null && post "$U" -F btnImport=导入 -F "fileImps=@$T/t.csv" > /dev/null &&
    has "alert('导入1封邮箱！0封" && [ "$(db "SELECT Type FROM ZL_MailReceive WHERE FromName = '赵六'")" = 2 ]
}
delete_one() {
    seed && get "$U" > /dev/null &&
    [ "$(post "$U" -F __EVENTTARGET="$(grep -A1 'value="2"' "$P" | grep -o 'Repeater1\$ctl[0-9]*\$lnkDelete')")" = "302 $U" ] &&
    [ "$(ids)" = 1:1,3:1,4:9 ]
}
delete_selected() {
    seed && get "$U" > /dev/null && post "$U" -F Button2=删除选中 > /dev/null && [ "$(ids)" = 1:1,2:2,3:1,4:9 ] &&
    get "$U" > /dev/null && [ "$(post "$U" -F Button2=删除选中 -F Item=1 -F Item=4)" = "302 $U" ] && [ "$(ids)" = 2:2,3:1 ]
}
move_selected() {
    seed && get "$U" > /dev/null && [ "$(post "$U" -F Button1=移动 -F drtype=2 -F Item=1 -F Item=4)" = "302 $U" ] &&
    [ "$(ids)" = 1:2,2:2,3:1,4:2 ] && get "$U" > /dev/null && get "$(link 导入邮箱)" > /dev/null && [ "$(rows)" = 3 ]
}

for t in admin_gate list filter_by_type page_through import_csv template delete_one delete_selected move_selected; do
    if $t; then passed=$((passed + 1)); echo "ok $t"; else failed=$((failed + 1)); echo "FAIL $t"; fi
done
echo "$passed passed, $failed failed"
[ "$failed" = 0 ]
