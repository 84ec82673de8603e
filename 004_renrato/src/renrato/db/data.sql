-- The site's fixed data: users, vendors and the labels of the PS screens.
insert into asyuser values ('admin', 'Administrator');
insert into aacvend values ('TOTAL', 'Whole plant');
