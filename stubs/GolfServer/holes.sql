-- Part of the stand-in for the app's back-end server (not rebuilt here): the holes of every nine-hole course of seed.sql,
-- read by the server only (getGolfData); the app's golfdb.db holds just seed.sql. Each course plays this nine turned by
-- its course_id: par 36, handicap rank, and a length share that splits the course's yds_sum over its holes.
CREATE TABLE hole_pattern (hole_no INTEGER PRIMARY KEY, par INTEGER NOT NULL, hcp INTEGER NOT NULL, len INTEGER NOT NULL);
INSERT INTO hole_pattern VALUES
	(1, 4, 5, 380), (2, 5, 1, 520), (3, 3, 8, 165), (4, 4, 3, 400), (5, 4, 6, 360),
	(6, 3, 9, 150), (7, 4, 4, 390), (8, 5, 2, 510), (9, 4, 7, 370);

-- Per course and hole: par, handicap (odd on the first course of a pair, even on the second), the contest hint
-- dnc (02 driving on par 5, 03 nearest-pin on par 3, else 01) and the length share.
CREATE VIEW course_hole AS
	SELECT c.golf_course_id, c.course_id, h.hole_no, p.par, p.hcp * 2 - c.sort_seq % 2 AS hcp,
		CASE p.par WHEN 3 THEN '03' WHEN 5 THEN '02' ELSE '01' END AS dnc, p.len
	FROM ms_course_ds c CROSS JOIN hole_pattern h
	JOIN hole_pattern p ON p.hole_no = (h.hole_no - 1 + c.course_id) % 9 + 1
	WHERE c.del_flg = 0;
