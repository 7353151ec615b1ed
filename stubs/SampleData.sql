INSERT INTO Batch VALUES
 ('b1', 'Monday edition', '2026-12-07 06:00:00', 1),
 ('b2', 'Tuesday edition', '2026-12-08 06:00:00', 0),
 ('b3', 'Wednesday edition', '2026-12-09 06:00:00', 1);
INSERT INTO Page VALUES
 ('p32', 'b3', 2, 'DeepZoom/wed2.xml'),
 ('p31', 'b3', 1, 'DeepZoom/wed1.xml'),
 ('p11', 'b1', 1, 'DeepZoom/mon1.xml');
INSERT INTO Story VALUES
 ('p31', 2, 'Harbour bridge reopens'),
 ('p31', 1, 'Council passes budget'),
 ('p32', 1, 'Local team wins cup');
INSERT INTO Thumbnail VALUES
 ('p32', 'small', 'Thumbs/wed2-small.jpg'),
 ('p31', 'small', 'Thumbs/wed1-small.jpg'),
 ('p31', 'large', 'Thumbs/wed1-large.jpg');
