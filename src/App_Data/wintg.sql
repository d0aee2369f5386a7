-- Sample NetTG test file: the tables that the site reads and writes, and a small locked test
-- (version 2.1). The start script makes App_Data/wintg.mdb from it with sqlite3.
create table testd (id INT primary key, d TEXT, v TEXT);
create table items (id INT primary key, caption TEXT, editcap TEXT);
create table answers (id INT primary key, itemid INT, caption TEXT);
create table userf (id INT primary key, posit INT, caption TEXT, ftype TEXT, requir YESNO);
create table keyb (id INT primary key, k TEXT);
create table users (usr TEXT, pas TEXT, per0 YESNO, per1 YESNO, act YESNO);
create table datac (id INT primary key, test_date TEXT, test_time TEXT, blank_answers INT, last_answer INT,
  go_back INT, correction_answers INT, username TEXT, finished YESNO, os INT);
create table dataf (id INT primary key, data1 TEXT, data2 INT, data3 DOUBLE, data4 YESNO);
create table datai1 (id INT primary key, item1 TEXT, item2 TEXT, item3 TEXT, item4 TEXT);

-- Properties (ids 0 to -31) in ascending id order, then the interface texts (ids 0 to 13).
insert into testd values (-31, 'Styles', '-5=Navy;-6=Black;-7=#FFFFF0;-8=#F5F5F5;-9=Black');
insert into testd values (-30, 'Vertical center', 'false');
insert into testd values (-29, 'Convert start value to null', 'false');
insert into testd values (-28, 'Save unfinished test', 'false');
insert into testd values (-27, 'Questions align', '1');
insert into testd values (-26, 'Generate backup text record', 'false');
insert into testd values (-25, 'Aposterior analysis', 'false');
insert into testd values (-24, 'Data fields Page CharCase', '0');
insert into testd values (-23, 'Test Page answers align', '1');
insert into testd values (-22, 'Data fields Page align', '0');
insert into testd values (-21, 'Parse client editable answer', '1');
insert into testd values (-20, 'Last answer editable', 'true');
insert into testd values (-19, 'Enable keyboard', 'true');
insert into testd values (-18, 'Step', '1');
insert into testd values (-17, 'Value for first answer in question', '1');
insert into testd values (-16, 'Default Value if false', '0');
insert into testd values (-15, 'Default Value if true', '1');
insert into testd values (-14, 'User identification', 'true');
insert into testd values (-13, 'Timer on', 'true');
insert into testd values (-12, 'Test time (s)', '600');
insert into testd values (-11, 'Answers type', '0');
insert into testd values (-10, 'Status Bar visible', 'true');
insert into testd values (-9, 'Custom Fields Panel Font', 'Arial;0;12;0;0;0;0');
insert into testd values (-8, 'Color of Test Panel', '#FFFFFF');
insert into testd values (-7, 'Color of Custom Field Panel', '#FFFFFF');
insert into testd values (-6, 'Answers Font', 'Arial;0;12;0;0;0;0');
insert into testd values (-5, 'Items Font', 'Arial;0;14;1;0;0;0');
insert into testd values (-4, 'Instruction full path', 'sample.txt');
insert into testd values (-3, 'Allow no answer', 'true');
insert into testd values (-2, 'Allow multiple answers', 'false');
insert into testd values (-1, 'Version', '2.1');
insert into testd values (0, 'Locked', 'true');
insert into testd values (1, 'Test name', 'Reading habits');
insert into testd values (2, 'Window title', 'NetTG sample test');
insert into testd values (3, 'Data fields button', 'Start the test');
insert into testd values (4, 'Instruction button', 'Continue');
insert into testd values (5, 'Back button', 'Back');
insert into testd values (6, 'Forward button', 'Next');
insert into testd values (7, 'Reserved', '');
insert into testd values (8, 'End of test confirmation', 'This is the last question. Finish the test?');
insert into testd values (9, 'Feedback text', 'Thank you for taking part.');
insert into testd values (10, 'Status bar: question', 'Question');
insert into testd values (11, 'Status bar: remaining', 'Remaining questions:');
insert into testd values (12, 'Status bar: time spent', 'Time spent:');
insert into testd values (13, 'Status bar: time left', 'Time left:');

insert into items values (1, 'How often do you read a book?', null);
insert into items values (2, 'Where do you read most?', null);
insert into items values (3, 'Do you read the news every day?', null);
insert into items values (4, 'Which genre do you like best?', 'Other genre:');
insert into answers values (1, 1, 'Every week');
insert into answers values (2, 1, 'Every month');
insert into answers values (3, 1, 'Rarely');
insert into answers values (4, 2, 'At home');
insert into answers values (5, 2, 'On the way');
insert into answers values (6, 3, 'Yes');
insert into answers values (7, 3, 'No');
insert into answers values (8, 4, 'Novels');
insert into answers values (9, 4, 'Poetry');
insert into answers values (10, 4, 'Other');

insert into userf values (1, 1, 'Name', 'string', true);
insert into userf values (2, 2, 'Age', 'integer', false);
insert into userf values (3, 3, 'Height (m)', 'float', false);
insert into userf values (4, 4, 'Reads e-books', 'boolean', false);

insert into keyb values (1, '1');
insert into keyb values (2, '2');
insert into keyb values (3, '3');
insert into keyb values (4, '4');

insert into users values ('root', 'rootpass', true, false, true);
insert into users values ('admin', 'adminpass', false, true, true);
insert into users values ('guest', 'guestpass', false, false, false);
