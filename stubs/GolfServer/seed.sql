-- Stand-in for the app's back-end server (not rebuilt here): seed of the course database dat/golfdata{ver}.db.
-- Tables and columns are the ones 001_Assets/src/scripts/Application/DBUtil.cs queries. Made-up courses.
-- Nine-hole course ids count from 1 within each golf course (HistoryRound uses course_id - 1 as the map's course number),
-- and so do tee ids (HistoryLeaderBoard indexes its 9 tee images by tee_id - 1), and green ids (RoundInfo and HistoryRound start from green "1").
-- tee_class 1 = the default tee; icon_class / 10 - 1 = the tee image index.

CREATE TABLE ms_golf_course_ds (
	golf_course_id INTEGER PRIMARY KEY, golf_course_name TEXT NOT NULL, golf_course_kana TEXT NOT NULL,
	golf_course_address TEXT NOT NULL, golf_course_number TEXT NOT NULL,
	nomap_flg INTEGER NOT NULL DEFAULT 1, del_flg INTEGER NOT NULL DEFAULT 0);
CREATE TABLE ms_course_ds (
	golf_course_id INTEGER NOT NULL, course_id INTEGER NOT NULL, course_name TEXT NOT NULL,
	sort_seq INTEGER NOT NULL, del_flg INTEGER NOT NULL DEFAULT 0, PRIMARY KEY (golf_course_id, course_id));
CREATE TABLE ms_green_ds (
	golf_course_id INTEGER NOT NULL, green_id INTEGER NOT NULL, green_name TEXT NOT NULL,
	del_flg INTEGER NOT NULL DEFAULT 0, PRIMARY KEY (golf_course_id, green_id));
CREATE TABLE ms_tee_ds (
	golf_course_id INTEGER NOT NULL, tee_id INTEGER NOT NULL, tee_name TEXT NOT NULL, icon_class INTEGER NOT NULL,
	sort_seq INTEGER NOT NULL, tee_class INTEGER NOT NULL DEFAULT 0, del_flg INTEGER NOT NULL DEFAULT 0, PRIMARY KEY (golf_course_id, tee_id));
CREATE TABLE ms_course_detail_ds (
	golf_course_id INTEGER NOT NULL, course_id INTEGER NOT NULL, green_id INTEGER NOT NULL, tee_id INTEGER NOT NULL,
	yds_sum INTEGER NOT NULL, PRIMARY KEY (golf_course_id, course_id, green_id, tee_id));

INSERT INTO ms_golf_course_ds VALUES
	(1001, 'みどり野カントリークラブ', 'ミドリノカントリークラブ', '東京都みどり市緑野町1-2-3', '042-000-1001', 0, 0),
	(1002, 'しおさいベイゴルフ倶楽部', 'シオサイベイゴルフクラブ', '千葉県しおさい市潮見4-5-6', '0438-00-1002', 1, 0),
	(1003, 'ひばり高原ゴルフコース', 'ヒバリコウゲンゴルフコース', '長野県ひばり郡高原村7-8', '0267-00-1003', 1, 0),
	(1004, '北山ヒルズゴルフクラブ', 'キタヤマヒルズゴルフクラブ', '京都府北山市丘の上9-10', '075-000-1004', 1, 0),
	(1005, '旧高原カントリー', 'キュウコウゲンカントリー', '長野県ひばり郡高原村11', '0267-00-1005', 1, 1);

INSERT INTO ms_course_ds VALUES
	(1001, 1, 'OUT', 1, 0), (1001, 2, 'IN', 2, 0),
	(1002, 1, 'OUT', 1, 0), (1002, 2, 'IN', 2, 0), (1002, 3, 'WEST', 3, 0),
	(1003, 1, 'OUT', 1, 0), (1003, 2, 'IN', 2, 0),
	(1004, 1, 'EAST', 1, 0), (1004, 2, 'WEST', 2, 0), (1004, 3, 'SOUTH', 3, 0);

INSERT INTO ms_green_ds VALUES
	(1001, 1, 'Aグリーン', 0), (1001, 2, 'Bグリーン', 0),
	(1002, 1, 'Aグリーン', 0),
	(1003, 1, 'Aグリーン', 0), (1003, 2, 'Bグリーン', 0),
	(1004, 1, 'Aグリーン', 0);

INSERT INTO ms_tee_ds VALUES
	(1001, 1, 'バック', 20, 1, 0, 0), (1001, 2, 'レギュラー', 30, 2, 1, 0),
	(1001, 3, 'フロント', 40, 3, 0, 0), (1001, 4, 'レディース', 50, 4, 0, 0),
	(1002, 1, 'バック', 20, 1, 0, 0), (1002, 2, 'レギュラー', 30, 2, 1, 0),
	(1002, 4, 'レディース', 50, 3, 0, 0),
	(1003, 1, 'バック', 20, 1, 0, 0), (1003, 2, 'レギュラー', 30, 2, 1, 0),
	(1003, 3, 'フロント', 40, 3, 0, 0),
	(1004, 1, 'バック', 20, 1, 0, 0), (1004, 2, 'レギュラー', 30, 2, 1, 0),
	(1004, 3, 'フロント', 40, 3, 0, 0), (1004, 4, 'レディース', 50, 4, 0, 0);

-- Yards of each nine-hole course per green and tee: longer from the back tees, a little different per course and green.
INSERT INTO ms_course_detail_ds
	SELECT c.golf_course_id, c.course_id, g.green_id, t.tee_id,
		3500 - t.sort_seq * 180 + (c.course_id % 10) * 37 - (g.green_id % 2) * 25
	FROM ms_course_ds c
	JOIN ms_green_ds g ON g.golf_course_id = c.golf_course_id
	JOIN ms_tee_ds t ON t.golf_course_id = c.golf_course_id;
